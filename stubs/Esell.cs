/*
 * STAND-IN for the eSellerate purchase control (a billing service, not rebuilt). No purchase can
 * be made here: Purchase always answers unpaid, with a code other than 0.
 */
namespace ESELLERATECONTROL350Lib
{
	public class Esell
	{
		public const int NotPaid = 1;

		public int Purchase()
		{
			return NotPaid;
		}
	}
}
