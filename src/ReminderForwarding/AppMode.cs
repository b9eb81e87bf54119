/*
 * The copy's licence and trial state. It is a class, so the forms that are handed Connect's
 * instance change the state that Connect reads.
 */
namespace ReminderForwarding
{
	public class AppMode
	{
		public bool Licensed;
		public bool Expired;
		public int TrialDaysLeft;
	}
}
