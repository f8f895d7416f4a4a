/*
 * Three relation states; Neutral is 0 and so the default.
 */
namespace SoltaVex.Citizens.Cultures
{
    public enum Relations
    { Neutral, Friendly, Hostile }
}
