/*
 * Internal contract pairing a flushed flag getter and setter with Flush.
 */
namespace SoltaVex.Citizens.CustomCoroutine
{
	internal interface IFlushable
	{
		bool GetFlushed();

		void SetFlushed(bool flushed);

		void Flush();
	}
}
