/*
 * Static helpers that answer yes or no about settings, integer ranges, string lengths, channel
 * names and date strings, plus a path mapper and culture-formatted clock strings. Each check
 * starts from false and only sets true on a passing path, and any exception inside is logged
 * through FileIO.SystemExceptionLog, so callers see false instead of a throw.
 * ValidateFullScriptPath is the fallback ScriptEngine uses when a script file is not found at the
 * path it was given.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FenroVik.ScriptBox.SBapi
    {
    /// <summary>Class contains validation methods</summary>
    /// <remarks>Class contains validation methods</remarks>
    public static class Validation
        {
        #region validation
        /// <summary>Validates a string as being not null and not empty</summary>
        /// <remarks>Validates a string as being not null and not empty</remarks>
        private static bool validateString(string setting)
            {
            // Returns true for any non-empty string, including whitespace such as " ".
            bool ret = false;
            if (string.IsNullOrEmpty(setting))
                {
                return ret;
                }
            ret = true;
            return ret;
            }

        /// <summary>Validates an application setting for correct type and no errors</summary>
        /// <remarks>Validates an application setting for correct type and no errors</remarks>
        public static bool ValidateSetting(string setting, string type)
            {
            bool ret = false;
            try
                {
                // A null or empty setting or type name fails before any type check is tried.
                if (string.IsNullOrEmpty(setting) || string.IsNullOrEmpty(type))
                    {
                    // do nothing setting is null
                    }
                else
                    {
                    // Type names are compared case-sensitively, so "string" or "int" match no
                    // branch, and any name besides these three returns false.
                    if (type == "String")
                        {
                        if (validateString(setting) == true)
                            {
                            ret = true;
                            }
                        }
                    else if (type == "Int32")
                        {
                        if (validateString(setting) == true)
                            {
                            int test;
                            // int.TryParse with the current culture: "42" and "-7" pass, while
                            // "1.5" or "99999999999" (beyond Int32) fail.
                            bool ok = int.TryParse(setting, out test);
                            if (ok == true)
                                {
                                ret = true;
                                }
                            }
                        }
                    else if (type == "Boolean")
                        {
                        if (validateString(setting) == true)
                            {
                            bool test;
                            // bool.TryParse accepts "true" or "False" in any letter case; "1" and
                            // "yes" fail.
                            bool ok = bool.TryParse(setting, out test);
                            if (ok == true)
                                {
                                ret = true;
                                }
                            }
                        }
                    }
                }
            catch (Exception e)
                {
                FileIO.SystemExceptionLog("<Validation::ValidateSetting>", e);
                }
            return ret;
            }

        /// <summary>
        /// Both limits are inclusive: CheckInt(5, 1, 5) is true and CheckInt(0, 1, 5) is false. If
        /// lowerLimit is greater than upperLimit, no value can pass.
        /// </summary>
        public static bool CheckInt(int theValue, int lowerLimit, int upperLimit)
            {
            bool ret = false;
            try
                {
                if (theValue >= lowerLimit)
                    {
                    if (theValue <= upperLimit)
                        {
                        ret = true;
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<Validation::CheckInt>", ex);
                }
            return ret;
            }

        /// <summary>
        /// True only for a non-empty string whose length is at most theLength, so
        /// CheckString("abc", 3) is true, CheckString("abcd", 3) is false and an empty string is
        /// always false.
        /// </summary>
        public static bool CheckString(string theValue, int theLength)
            {
            bool ret = false;
            try
                {
                if (string.IsNullOrEmpty(theValue))
                    {
                    // do nothing
                    }
                else
                    {
                    if (theValue.Length <= theLength)
                        {
                        ret = true;
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<Validation::CheckString>", ex);
                }
            return ret;
            }

        /// <summary>
        /// Accepts "server" or "client" in any letter case after lowering with the current culture;
        /// both are six characters, which is why the length limit is 6.
        /// </summary>
        public static bool CheckChannel(string theParameter)
            {
            string re = null;
            bool ret = false;
            try
                {
                // Null or empty input returns false without the warning below being sent.
                if (string.IsNullOrEmpty(theParameter))
                    {
                    // do nothing
                    }
                else
                    {
                    re = theParameter.ToLower(CultureInfo.CurrentCulture);
                    if (CheckString(theParameter, 6) == true)
                        {
						if (re == "server" || re == "client")
							{
							ret = true;
							}
                        }
					// Any non-empty value that fails, such as "host", triggers this warning call.
					if (ret == false)
						{
						// not good check failed
						InterfaceClient.WcfConsole("Setup", "Warning", "server");
						}
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<Validation::CheckChannel>", ex);
                }
            return ret;
            }

        /// <summary>
        /// Both strings are read by fixed positions, two digits at 0, two at 3 and four at 6, such
        /// as "05/11/2020". Separators are never checked, and any exception is caught, logged and
        /// turns the result into false. That covers a string shorter than ten characters, non-digit
        /// text, or a field out of range for the DateTime constructor.
        /// </summary>
        public static bool CheckLicenseDates(string licenseDate, string programDate)
            {
            int iYEAR;
            bool ret = false;
            try
                {
                if (string.IsNullOrEmpty(licenseDate) || string.IsNullOrEmpty(programDate))
                    {
                    // do nothing
                    }
                else
                    {
                    // parse the program date
                    int iDAY = Convert.ToInt32(programDate.Substring(0, 2), CultureInfo
                        .CurrentCulture);
                    // parse the program date
                    int iMonth = Convert.ToInt32(programDate.Substring(3, 2), CultureInfo
                        .CurrentCulture);
                    // parse the program date
                    iYEAR = Convert.ToInt32(programDate.Substring(6, 4), CultureInfo.CurrentCulture
                        );
                    // parse the license date
                    int lDAY = Convert.ToInt32(licenseDate.Substring(0, 2), CultureInfo.CurrentCulture
                        );
                    // parse the license date
                    int lMonth = Convert.ToInt32(licenseDate.Substring(3, 2), CultureInfo.CurrentCulture
                        );
                    // parse the license date
                    int lYEAR = Convert.ToInt32(licenseDate.Substring(6, 4), CultureInfo.CurrentCulture
                        );

                    // The constructor takes year, month and day in that order, so the first parsed
                    // field fills the month argument and the second fills the day.
                    DateTime d1 = new DateTime(iYEAR, iDAY, iMonth);
                    DateTime d2 = new DateTime(lYEAR, lDAY, lMonth);
                    // the license date is later than or equal to the program date
                    if (d2 >= d1)
                        {
                        ret = true;
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<Validation::CheckLicenseDates>", ex);
                }
            return ret;
            }

        /// <summary>Gets the full path of a script file within the bin folder of the startup path</summary>
        /// <remarks>This method always links to the bin folder of the startup path</remarks>
        public static string ValidateFullScriptPath(string fileName)
            {
            // Null or empty input returns string.Empty, which ScriptEngine's File.Exists check
            // then rejects.
            string ret = string.Empty;
            try
                {
                if (string.IsNullOrEmpty(fileName))
                    {
                    // do nothing
                    }
                else
                    {
                    // Any directory part is dropped, so "C:\\scripts\\job.cs" becomes "job.cs" and
                    // maps to StartupPath\\bin\\job.cs whatever folder it came from.
                    ret = Path.GetFileName(fileName);
                    if (ret != null)
                        {
                        ret = Path.Combine(Application.StartupPath + "\\bin", ret);
                        }
                    }
                }
            catch (Exception ex)
                {
                FileIO.SystemExceptionLog("<Validation::ValidateFullScriptPath>", ex);
                }
            return ret;
            }
        #endregion

        #region internal properties
		/// <summary>Gets the current date</summary>
		/// <remarks>Gets the current date</remarks>
		public static string GetDate
			{
			get
				{
				// The short date pattern of the current culture, so the text differs between
				// machines with different regional settings.
				DateTime thedate = System.DateTime.Now;
				string date = thedate.ToShortDateString();
				return date;
				}
			}

		/// <summary>Gets the current time</summary>
		/// <remarks>Gets the current time</remarks>
		public static string GetTime
			{
			get
				{
				DateTime thedate = System.DateTime.Now;
				string time = thedate.ToShortTimeString();
				return time;
				}
			}

		/// <summary>Gets the current date and time</summary>
		/// <remarks>Gets the current date and time</remarks>
		public static string GetDateTime
			{
			get
				{
				// DateTime.Now is read separately for the date and for the time, so a call just at
				// midnight can pair one day's date with the next day's time.
				return GetDate + " " + GetTime;
				}
			}
		#endregion
        }
    }
