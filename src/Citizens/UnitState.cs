/*
 * Five unit states; Dead is 0, so an unset state reads Dead.
 */
namespace SoltaVex.Citizens
{
	public enum UnitState
	{
		Dead,
		Idle,
		Moving,
		Charging,		
		Fighting
	}
}
