/*
 * Empty base class that each response type in this namespace derives from.
 */
using MsgPack;

namespace QuavoTo
{
	public class ApiResponse
	{
		public ApiResponse ()
		{
		}
	}
}
