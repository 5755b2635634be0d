// Stand-in for Microsoft.Lync.Model.LyncClient. The Lync client is a host program that no
// package registry serves; Globals only declares a field of this type, so the class is empty.
namespace Microsoft.Lync.Model
{
	public class LyncClient
	{
	}
}
