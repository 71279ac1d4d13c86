/*
 * Operation modes numbered explicitly: Recog 0, Enrol 1, Slave 2.
 */
namespace AlraTo.Client
{
	public enum UMXC_OPERATION_MODE
	{
		Recog = 0,
		Enrol = 1,
		Slave = 2,
	}
}
