/*
 * What ReminderOptions and DailyAppointmentOptions share: where their messages go, kept as
 * ForwardingOptions keeps it (phone number and mobile mail suffix stored, MobileAddress formed
 * from them; e-mail address; the two use flags), and reading and writing SettingsUtil values
 * under the feature's own prefix, booleans as "1" or "0".
 */
namespace ReminderForwarding
{
	public abstract class DestinationOptions
	{
		public bool Enabled;
		public bool UseMobileAddress;
		public bool UseEmailAddress;
		public string MobileAddress = "";
		public string EmailAddress = "";
		public string MobileEmailSuffix = "";
		public string PhoneNumber = "";

		private readonly string m_feature;

		protected DestinationOptions(string feature)
		{
			m_feature = feature;
			PhoneNumber = Read("_phone_number");
			MobileEmailSuffix = Read("_mobile_email_suffix");
			MobileAddress = PhoneNumber + MobileEmailSuffix;
			EmailAddress = Read("_email_address");
			UseEmailAddress = Read("_use_email_address") == "1";
			UseMobileAddress = Read("_use_mobile_device") == "1";
			Enabled = Read("_enabled") == "1";
		}

		public virtual void SaveSettings()
		{
			Write("_phone_number", PhoneNumber);
			Write("_mobile_email_suffix", MobileEmailSuffix);
			Write("_email_address", EmailAddress);
			Write("_use_email_address", UseEmailAddress ? "1" : "0");
			Write("_use_mobile_device", UseMobileAddress ? "1" : "0");
			Write("_enabled", Enabled ? "1" : "0");
		}

		protected string Read(string name, string defaultValue = "")
		{
			return SettingsUtil.getUserPreference(m_feature + name, defaultValue);
		}

		protected void Write(string name, string value)
		{
			SettingsUtil.setUserPreference(m_feature + name, value);
		}
	}
}
