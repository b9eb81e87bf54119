/*
 * Holds the add-in's forwarding preferences in memory and moves them to and from SettingsUtil
 * under keys that start with "EmailForwarding_". The constructor loads everything at once, callers
 * change the public fields, and SaveSettings writes every field back. Booleans are stored as "1"
 * or "0", and each word list is stored as one comma-joined string. The three MatchFound methods
 * test a sender address, subject or body against the loaded lists by case-insensitive substring
 * search.
 */
using System;
using System.Timers;

using System.Text;
using Microsoft.Win32;

namespace ReminderForwarding
{
	public class ForwardingOptions
	{
		public bool Enabled;
		public bool SenderAddressFilterEnabled;
		public bool SubjectWordsFilterEnabled;
		public bool BodyWordsFilteredEnabled;
		public bool TimeSpanEnabled;

		public bool UseMobileAddress;
		public bool UseEmailAddress;

		/// <summary>
		/// Holds the comma as a char array, used both to split the stored lists on reading and to
		/// join them on saving.
		/// </summary>
		private char[] m_delimiter;

		public string[] EmailAddressFilterWords;
		public string[] SubjectFilterWords;
		public string[] BodyFilterWords;

		public string StartingTimeSpan="";
		public string EndingTimeSpan="";

		public string MobileAddress="";
		public string EmailAddress="";
		public string MobileEmailSuffix="";
		public string PhoneNumber="";

		private const string m_separator = ",";
		private const string EMAIL_FORWARDING_FEATURE = "EmailForwarding";


		/// <summary>
		/// The delimiter must be set before ReadSettings runs, because DelimitedStringToArray uses
		/// it to split the stored lists.
		/// </summary>
		public ForwardingOptions()
		{
			m_delimiter = m_separator.ToCharArray();
			ReadSettings();
		}

		public bool EmailAddressMatchFound(string emailAddressIn)
		{
			return ItemInArrayIsFoundInString(EmailAddressFilterWords, emailAddressIn);
		}

		public bool SubjectWordMatchFound(string subjectIn)
		{
			return ItemInArrayIsFoundInString(this.SubjectFilterWords, subjectIn);
		}

		public bool BodyWordMatchFound(string bodyIn)
		{
			return ItemInArrayIsFoundInString(this.BodyFilterWords, bodyIn);
		}



		/// <summary>
		/// Lower-cases both sides and returns true on the first item found anywhere inside the
		/// string. For example, item "Budget" and subject "Q3 budget review" give IndexOf 3, so the
		/// result is true. An empty array gives false. An empty item matches any string, because
		/// IndexOf of an empty string is 0.
		/// </summary>
		private bool ItemInArrayIsFoundInString(string[] arrayOfItemsToSearchFor, string stringToSearch)
		{
			int result = 0;
			bool matchFound = false;
			for(int n=0; n<arrayOfItemsToSearchFor.Length; n++)
			{
				result	= stringToSearch.ToLower().IndexOf(arrayOfItemsToSearchFor[n].ToLower());
				if(result > -1)
				{
					matchFound = true;
					break;
				}
			}
			return matchFound;
		}


		/// <summary>
		/// Each boolean reads as false unless its stored text is exactly "1". MobileAddress is the
		/// phone number and the mobile suffix joined with no separator between them.
		/// </summary>
		private void ReadSettings()
		{
			MobileAddress  = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_phone_number") + SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_mobile_email_suffix");
			EmailAddress   = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_email_address") ;
			UseEmailAddress   = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_use_email_address"));
			UseMobileAddress  = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_use_mobile_device"));
			MobileEmailSuffix = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_mobile_email_suffix");
			PhoneNumber  = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_phone_number");
			Enabled      = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_enabled"));
			TimeSpanEnabled = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_TimeSpanEnabled"));
			// The time window is kept as display text such as "8:00 AM" and is not parsed here.
			StartingTimeSpan = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_StartingTimeSpan", "8:00 AM");
			EndingTimeSpan = SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_EndingTimeSpan", "9:00 AM");
			SenderAddressFilterEnabled = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_SenderAddressFilterEnabled"));
			SubjectWordsFilterEnabled  = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_SubjectWordsFilterEnabled"));
			BodyWordsFilteredEnabled   = StringIntToBool(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_BodyWordsFilteredEnabled"));

			EmailAddressFilterWords = DelimitedStringToArray(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_EmailAddressFilter"));
			SubjectFilterWords = DelimitedStringToArray(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_SubjectWordsFilter"));
			BodyFilterWords = DelimitedStringToArray(SettingsUtil.getUserPreference(EMAIL_FORWARDING_FEATURE + "_BodyWordsFilter"));
		}

		
	
		/// <summary>
		/// Writes every field, including those the caller did not change, so a caller that edits
		/// one setting relies on the constructor having loaded the rest. Each key must match its
		/// ReadSettings key exactly, or the value will not be read back.
		/// </summary>
		public void SaveSettings()
		{
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_phone_number",PhoneNumber);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_mobile_email_suffix", MobileEmailSuffix);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_email_address",EmailAddress);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_enabled",BoolToStringInt(Enabled));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_TimeSpanEnabled",BoolToStringInt(TimeSpanEnabled));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_StartingTimeSpan",StartingTimeSpan);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_EndingTimeSpan",EndingTimeSpan);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_SenderAddressFilterEnabled", BoolToStringInt(SenderAddressFilterEnabled));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_SubjectWordsFilterEnabled",BoolToStringInt(SubjectWordsFilterEnabled));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_BodyWordsFilteredEnabled",BoolToStringInt(BodyWordsFilteredEnabled));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_use_email_address",BoolToStringInt(UseEmailAddress));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_use_mobile_device",BoolToStringInt(UseMobileAddress));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_mobile_email_suffix",MobileEmailSuffix);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_phone_number",PhoneNumber);
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_EmailAddressFilter", ArrayToDelimitedString(EmailAddressFilterWords));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_SubjectWordsFilter",ArrayToDelimitedString(SubjectFilterWords));
			SettingsUtil.setUserPreference(EMAIL_FORWARDING_FEATURE + "_BodyWordsFilter",ArrayToDelimitedString(BodyFilterWords));
		}


		/// <summary>
		/// An empty stored string gives an empty array instead of Split's single empty entry, which
		/// would otherwise match every string in ItemInArrayIsFoundInString. For example, "a,b"
		/// gives ["a","b"].
		/// </summary>
		private string[] DelimitedStringToArray(string delimitedString)
		{
			if(delimitedString.Length > 0)
				return delimitedString.Split(m_delimiter);
			else
				return new string[0];
		}

		/// <summary>
		/// Puts a comma between items and none at either end, so ["a","b","c"] becomes "a,b,c". An
		/// empty array becomes the empty string, which DelimitedStringToArray turns back into an
		/// empty array.
		/// </summary>
		private string ArrayToDelimitedString(string[] arrayIn)
		{
			System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
			for(int i=0; i<arrayIn.Length; i++)
			{
				if(i > 0)
					strBuilder.Append(m_delimiter);
				strBuilder.Append(arrayIn[i]);
			}

			return strBuilder.ToString();
		}

		/// <summary>
		/// Storage form for booleans: "1" for true and "0" for false.
		/// </summary>
		private string BoolToStringInt(bool input)
		{
			string strRet = "0";

			if(input) 
			{
				strRet = "1";
			}
			else
			{
				strRet = "0";
			}

			return strRet;
		}

		/// <summary>
		/// Inverse of BoolToStringInt; any text other than "1" reads as false.
		/// </summary>
		private bool StringIntToBool(string input)
		{
			bool boolRet;
			if(input == "1")
				boolRet = true;
			else
				boolRet = false;

			return boolRet;
		}
	}
}
