/*
 * Communication mode codes: network is 0 and USB is 1.
 */
namespace AlraTo.Client
{
	public enum UMX_COMM_MODE
	{
		UMXC_MODE_NETWORK = 0,
		UMXC_MODE_USB = 1,
	}
}
