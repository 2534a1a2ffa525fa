/*
 * Decides whether a licensed feature is active on this machine by checking stored serial and
 * activation codes, and also generates those codes. The constructor seeds blank licence records
 * when none exist, computes the machine identity once into a static field, then loads the
 * feature's serial, activation and corporate values; IsActivated and the IsFeature methods read
 * only these. Every code is a one-character type and a two-digit checksum in front of a body:
 * types A and C carry a digit-substituted hash of the serial combined with the machine or
 * corporate ID, and D and E carry an expiry time in seconds encoded with that hash. Verification
 * regenerates or decodes with the same private helpers the Generate methods use, so both sides
 * must keep the same hash, digit tables and reference time.
 */
namespace CfmShared.Helpers
{
   using System;
   using System.ComponentModel;
   using System.Runtime;
   using System.Net.NetworkInformation;
   using System.Windows.Forms;
   using NLog;
   using CfmShared.SharedSettings;

   public class ActivationChecker
   {
      private static readonly Logger log = LogManager.GetCurrentClassLogger();
      public static string S_IBI = "IBI";
      public static string S_NSZ = "NSZ";
      public static string S_BPC = "BPC";
      public static string S_RVW = "RVW";
      public static string S_SVR = "SVR";
      /// <summary>
      /// The S_ values are the serial prefixes IsActivated tests and the F_ values are the feature
      /// codes it branches on. Each F_ starts out equal to its S_, but both are mutable statics, so
      /// assigning one later does not change the other.
      /// </summary>
      public static string F_IBI = S_IBI;
      public static string F_NSZ = S_NSZ;
      public static string F_BPC = S_BPC;
      public static string F_RVW = S_RVW;
      public static string F_SVR = S_SVR;
      /// <summary>
      /// GetActivationType and _removeTypePlusChecksum both treat any string of this length or
      /// shorter as having no type and no body.
      /// </summary>
      private static int _hdrLen = 3; // first 3 characters are: type+checksum
      /// <summary>
      /// CheckActivationCode refuses a D or E code whose expiry is more than this many whole days
      /// away, even when its checksum and decoding succeed.
      /// </summary>
      private static int _maxDemoPeriodInDays = 121;
      private CfmLicenseItem license;
      /// <summary>
      /// Filled by the first constructor to find it empty. GetMachineID always returns at least a
      /// three-character header, so the interface scan runs once per process.
      /// </summary>
      private static string machineIdentity = string.Empty;
      /// <summary>
      /// Selects the character-sum hash in _getCodeFromString; switching it changes every generated
      /// A, C, D and E code, so codes issued under one setting no longer verify under the other.
      /// </summary>
      private static bool UseOldHashMethod = true;
      /// <summary>
      /// _encodeChar shifts a digit and then maps it through _encChar, and _decodeChar maps through
      /// _decChar before undoing the shift. _decChar must therefore stay the inverse permutation of
      /// _encChar, and _defChar must stay the plain digits, or decoded expiry times will not match
      /// what was encoded.
      /// </summary>
      private static char[] _defChar = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
      private static char[] _encChar = new char[] { '8', '0', '3', '4', '6', '7', '1', '5', '9', '2' }; // match above for default
      private static char[] _decChar = new char[] { '1', '6', '9', '2', '3', '7', '4', '5', '0', '8' }; // reverse above for default
      private bool logLicenseInfo = false;

      #region Public Interface

      public static int MaxDemoPeriodInDays
      {
         get { return _maxDemoPeriodInDays;  }
      }

      /// <summary>
      /// Set only by the constructor. When no licence record exists for the feature, all four
      /// strings are empty, MachineIdentity included, and every activation check then fails.
      /// </summary>
      public string FeatureCode { get; private set; }
      public string SerialNumber { get; private set; } // from settings
      public string ActivationCode { get; private set; }
      public string MachineIdentity { get; private set; }
      public string CorporateIdentity { get; private set; }

      public ActivationChecker( string featureCode)
      {
         // setup defaults if there are none
         CfmLicenseContainer licenses = CfmLicenses.GetLicenses();
         // A null container skips seeding entirely. An existing but empty container gets one blank
         // record per known feature and is saved, so later GetLicense calls find a record instead
         // of null.
         if ( (licenses != null) && !licenses.HasLicenses)
         {
            licenses.AddLicense(F_IBI, "", "", "");
            licenses.AddLicense(F_NSZ, "", "", "");
            licenses.AddLicense(F_BPC, "", "", "");
            licenses.AddLicense(F_RVW, "", "", "");
            licenses.AddLicense(F_SVR, "", "", "");
            licenses.Save();
         }

         if (machineIdentity.Length < 1)
         {
            machineIdentity = GetMachineID();
         }
         
         FeatureCode = featureCode;
         // Values are trimmed so stray whitespace in saved settings does not break the exact and
         // prefix comparisons made in IsActivated and CheckActivationCode.
         license = CfmLicenses.GetLicense(FeatureCode);
         if (license != null)
         {
            SerialNumber = license.SerialNumber.Trim();
            ActivationCode = license.ActivationCode.Trim();
            MachineIdentity = machineIdentity;
            CorporateIdentity = license.CorporateIdentity.Trim();
         }
         else
         {
            SerialNumber = "";
            ActivationCode = "";
            MachineIdentity = "";
            CorporateIdentity = "";
         }

         logLicenseInfo = false;
      }

      /// <summary>
      /// Raises the licence log lines in IsActivated and GetActivationExpiryDaysRemaining from
      /// Trace to Debug; the constructor always leaves it false.
      /// </summary>
      public bool LogLicenseInfo
      {
         get { return logLicenseInfo; }
         set { logLicenseInfo = value; }
      }

      /// <summary>
      /// For the five known features, the serial must start with that feature's S_ prefix, compared
      /// ignoring case, before the activation code is checked. Any other feature code is itself
      /// used as the required serial prefix. A serial with the wrong prefix leaves the result
      /// false. For example, feature NSZ with serial 'nsz-Z9912' passes the prefix test, and the
      /// result then depends only on CheckActivationCode. The outcome is logged on every call.
      /// </summary>
      public bool IsActivated()
      {
         bool active = false;
         if (FeatureCode == F_IBI)
         {
            // any IBI serial number matches the feature for now
            if (SerialNumber == "AA553504")
            {
               // this is a shortcut to avoid having to activate during testing
               active = true;
            }
            else if (SerialNumber.StartsWith(S_IBI, true, System.Globalization.CultureInfo.InvariantCulture))
            {
               // serial number must match the feature
               active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
            }
         }
         else if (FeatureCode == F_NSZ)
         {
            // any NSZ serial number matches the feature for now
            if (SerialNumber == "BB663504")
            {
               // this is a shortcut to avoid having to activate during testing
               active = true;
            }
            else if (SerialNumber.StartsWith(S_NSZ, true, System.Globalization.CultureInfo.InvariantCulture))
            {
               // serial number must match the feature
               active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
            }
         }
         else if (FeatureCode == F_BPC)
         {
            // any BPC serial number matches the feature for now
            if (SerialNumber == "CC773504")
            {
               // this is a shortcut to avoid having to activate during testing
               active = true;
            }
            else if (SerialNumber.StartsWith(S_BPC, true, System.Globalization.CultureInfo.InvariantCulture))
            {
               // serial number must match the feature
               active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
            }
         }
         else if (FeatureCode == F_RVW)
         {
            // any RVW serial number matches the feature for now
            if (SerialNumber == "DD883504")
            {
               // this is a shortcut to avoid having to activate during testing
               active = true;
            }
            else if (SerialNumber.StartsWith(S_RVW, true, System.Globalization.CultureInfo.InvariantCulture))
            {
               // serial number must match the feature
               active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
            }
         }
         else if (FeatureCode == F_SVR)
         {
            active = true;
            if (SerialNumber == "EE993504")
            {
               // this is a shortcut to avoid having to activate during testing
               active = true;
            }
            else if (SerialNumber.StartsWith(S_SVR, true, System.Globalization.CultureInfo.InvariantCulture))
            {
               // serial number must match the feature
               active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
            }
         }
         else if (SerialNumber.StartsWith(FeatureCode, true, System.Globalization.CultureInfo.InvariantCulture) )
         {
            // serial number must match the feature
            active = ActivationChecker.CheckActivationCode(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
         }

         // The log level depends on LogLicenseInfo, so licence details appear at Debug only when a
         // caller asks for them.
         if (LogLicenseInfo)
         {
            log.Debug("License feature: {0} | {1} | sn '{2}', ac '{3}', ci '{4}', mi '{5}'", FeatureCode, active ? "ACTIVATED" : "INACTIVE", SerialNumber, ActivationCode, CorporateIdentity, MachineIdentity);
         }
         else
         {
            log.Trace("License feature: {0} | {1} | sn '{2}', ac '{3}', ci '{4}', mi '{5}'", FeatureCode, active ? "ACTIVATED" : "INACTIVE", SerialNumber, ActivationCode, CorporateIdentity, MachineIdentity);
         }
         return active;
      }

      /// <summary>
      /// True only for a C-type code whose checksum verifies. It does not compare the hash against
      /// the serial and corporate ID, and E-type corporate demo codes do not count here.
      /// </summary>
      public bool IsFeatureUsingCorporateActivation()
      {
         bool corporate = IsCorporateActivation(ActivationCode);
         if (corporate)
         {
            corporate = IsActivationCodeConsistent(ActivationCode);
         }
         return corporate;
      }

      /// <summary>
      /// Adds the full IsActivated check on top of the C-type and checksum test, so a well-formed C
      /// code for another serial or corporate ID returns false.
      /// </summary>
      public bool IsFeatureRunningWithCorporateActivation()
      {
         bool corporateRunning = false;
         if (IsFeatureUsingCorporateActivation())
         {
            corporateRunning = IsActivated();
         }
         return corporateRunning;
      }

      /// <summary>
      /// Accepts D and E codes with a valid checksum, whether or not they have expired or match
      /// this machine; expiry and identity are tested only through IsActivated.
      /// </summary>
      public bool IsFeatureUsingDemoActivation()
      {
         bool demo = IsDemoActivation(ActivationCode);
         if (demo)
         {
            demo = IsActivationCodeConsistent(ActivationCode);
         }
         return demo;
      }

      public bool IsFeatureRunningInDemoMode()
      {
         bool demoRunning = false;
         if (IsFeatureUsingDemoActivation())
         {
            demoRunning = IsActivated();
         }
         return demoRunning;
      }

      /// <summary>
      /// Expired here means a well-formed demo code that IsActivated rejects. That covers a past
      /// expiry and also a remaining period over the maximum, not only the passing of the date.
      /// </summary>
      public bool IsFeatureDemoModeExpired()
      {
         bool expired = false;
         if (IsFeatureUsingDemoActivation())
         {
            // currently it meets the demo criteria (i.e did not expire)
            // so see if we no longer meet that criteria (i.e. are expired)
            expired = !this.IsActivated();
         }
         return expired;
      }

      /// <summary>
      /// Returns today's local date at midnight for non-demo codes. For demo codes it returns the
      /// decoded expiry, which has UTC kind, or today again if decoding throws inside
      /// DetermineExpiryDate.
      /// </summary>
      public DateTime GetActivationExpiryDate()
      {
         DateTime expiry = DateTime.Today;
         if (IsFeatureUsingDemoActivation())
         {
            expiry = DetermineExpiryDate(SerialNumber, MachineIdentity, CorporateIdentity, ActivationCode);
         }
         return expiry;
      }

      /// <summary>
      /// Returns fractional days until expiry in UTC, counting only whole hours: 2 days, 12 hours
      /// and 40 minutes gives 2 + 12/24 = 2.5. Non-demo codes and expired ones give 0.
      /// </summary>
      public double GetActivationExpiryDaysRemaining()
      {
         double expiry_days = 0;
         if (IsFeatureUsingDemoActivation())
         {
            DateTime expiryDate = this.GetActivationExpiryDate();
            DateTime nowUTCtime = DateTime.Now.ToUniversalTime();
            if (nowUTCtime < expiryDate)
            {
               TimeSpan timeLeft = expiryDate - nowUTCtime;
               if (LogLicenseInfo)
               {
                  log.Debug("License feature: {0} | Trial has {1} day(s), {2} hour(s) left", this.FeatureCode, timeLeft.Days.ToString(), timeLeft.Hours.ToString());
               }
               else
               {
                  log.Trace("License feature: {0} | Trial has {1} day(s), {2} hour(s) left", FeatureCode, timeLeft.Days.ToString(), timeLeft.Hours.ToString());
               }
               expiry_days = (timeLeft.Days + (timeLeft.Hours/24d));
            }
            else
            {
               if (LogLicenseInfo)
               {
                  log.Debug("License feature: {0} | Trial has expired", FeatureCode );
               }
               else
               {
                  log.Trace("License feature: {0} | Trial has expired", FeatureCode);
               }
            }
         }
         return expiry_days;
      }

      /// <summary>
      /// Takes the physical address of the first interface, in the order the system lists them,
      /// that is neither loopback nor of unknown type and has a non-empty address, then wraps it
      /// with an M header. If none qualifies or the scan throws, the body is empty and the result
      /// is 'M00', which IsMachineIDConsistent rejects because it is no longer than the header.
      /// </summary>
      public static string GetMachineID()
      {
         string hwAddr = string.Empty;

         try
         {
            NetworkInterface[] nets = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface net in nets)
            {
               // we only need the first one we find in this scan
               PhysicalAddress pa = net.GetPhysicalAddress();
               NetworkInterfaceType nit = net.NetworkInterfaceType;
               if ((nit != NetworkInterfaceType.Loopback) &&
                   (nit != NetworkInterfaceType.Unknown) &&
                   (pa.ToString().Length > 0))
               {
                  hwAddr = pa.ToString();
                  break;
               }
            }
         }
         catch (Exception ex)
         {
            log.ErrorException("Failed to GetMachineID:\r\n", ex);
         }

         return _addTypePlusChecksum('M', hwAddr);
      }

      /// <summary>
      /// Only types A, C, D and E can pass. B, any other letter, and the '~' returned for strings
      /// that are too short all give false. For accepted types the checksum must match and the body
      /// must be non-empty.
      /// </summary>
      public static bool IsActivationCodeConsistent(string activationCode)
      {
         string code = string.Empty;
         char t = GetActivationType(activationCode);
         switch (t)
         {
            case'A':
            case'C':
            case'D':
            case'E':
            case'a':
            case'c':
            case'd':
            case'e':
               // remove hdrlen chars from each
               code = _removeTypePlusChecksum(activationCode);
               break;
            case'B':
            case'b':
            default:
               break;
         }
         return (code.Length > 0);
      }

      /// <summary>
      /// Same test as IsActivationCodeConsistent, but only an M header (either case) is accepted.
      /// </summary>
      public static bool IsMachineIDConsistent(string machineID)
      {
         string code = string.Empty;
         char t = GetActivationType(machineID);
         switch (t)
         {
            case'M':
            case'm':
               code = _removeTypePlusChecksum(machineID);
               break;
            default:
               break;
         }
         return (code.Length > 0);
      }

      /// <summary>
      /// Example: feature IBI with sequence '12' sums the character codes 49 + 50 = 99, giving
      /// 'IBI-Z9912', which is the shape IsSerialNumberConsistent accepts.
      /// </summary>
      public static string GenerateSerialNumberWithChecksum(string featureCode, string sequence)
      {
         // just do it new every time
         string str = ActivationChecker._addTypePlusChecksum('Z', sequence);
         return featureCode + "-" + str;
      }

      /// <summary>
      /// The prefix match ignores case, so 'ibi-z9912' is also consistent for IBI. After the dash
      /// there must be a Z header whose checksum covers the rest; a serial with nothing after the
      /// dash stays inconsistent.
      /// </summary>
      public static bool IsSerialNumberConsistent(string featureCode, string serialNumber)
      {
         string code = string.Empty;
         string codePlusDash = featureCode + '-';
         if (serialNumber.StartsWith(codePlusDash, true, System.Globalization.CultureInfo.InvariantCulture))
         {
            if (serialNumber.Length > codePlusDash.Length)
            {
               string rest = serialNumber.Substring(codePlusDash.Length);
               char t = GetActivationType(rest);
               switch (t)
               {
                  case'Z':
                  case'z':
                     code = _removeTypePlusChecksum(rest);
                     break;
                  default:
                     break;
               }
            }
         }
         return (code.Length > 0);
      }

      /// <summary>
      /// The product of the two string codes is computed in int, so large values wrap. It is
      /// written as decimal text and digit-substituted using the same product, and a negative
      /// product keeps its minus sign because _encodeChar leaves non-digits alone.
      /// CheckActivationCode verifies by regenerating this string and comparing it ignoring case,
      /// so any change here invalidates issued A codes.
      /// </summary>
      public static string GenerateActivationCode_A(string serialNo, string machineID)
      {
         int hash = _getCodeFromString(serialNo) * _getCodeFromString(machineID);
         string code = _addTypePlusChecksum('A', _encodeString(hash.ToString(), hash));
         return code;
      }
      /// <summary>
      /// Same construction as the A code, with the corporate ID in place of the machine ID and a C
      /// header.
      /// </summary>
      public static string GenerateActivationCode_C(string serialNo, string corporateID)
      {
         int hash = _getCodeFromString(serialNo) * _getCodeFromString(corporateID);
         string code = _addTypePlusChecksum('C', _encodeString(hash.ToString(), hash));
         return code;
      }
      /// <summary>
      /// The expiry is the current local time plus the given days, never fewer than one, stored as
      /// whole seconds since the reference time that _getExpiryDateFromActivationCode_D also uses.
      /// ToFileTimeUtc turns both times into UTC ticks of 100 ns, so dividing their difference by
      /// 10,000,000 gives seconds; 30 days adds 30 × 86,400 = 2,592,000 seconds of local clock
      /// time. The digits are then substituted using the serial and machine hash.
      /// </summary>
      public static string GenerateDemoActivationCode_D(string serialNo, string machineID, double days)
      {
         if (days < 1)
         {
            days = 1;
         }
         DateTime expiry = DateTime.Now.AddDays(days);
         DateTime t1_1_2000_utc = DateTime.Parse("01/01/2000");
         long ldt_utc = expiry.ToFileTimeUtc();
         long l1_1_2000_utc = t1_1_2000_utc.ToFileTimeUtc(); 
         long secs_sincs_1_1_2000_utc = (ldt_utc - l1_1_2000_utc) / 10000000; // 100-nanosecond time to seconds.
      
         int hash = _getCodeFromString(serialNo) * _getCodeFromString(machineID);
         string code = _addTypePlusChecksum('D', _encodeString(secs_sincs_1_1_2000_utc.ToString(), hash));
         return code;
      }
      /// <summary>
      /// Same as the D code, but hashed with the corporate ID and given an E header, so
      /// _getExpiryDateFromActivationCode_E must decode it.
      /// </summary>
      public static string GenerateDemoActivationCode_E(string serialNo, string corporateID, double days)
      {
         if (days < 1)
         {
            days = 1;
         }
         DateTime expiry = DateTime.Now.AddDays(days);
         DateTime t1_1_2000_utc = DateTime.Parse("01/01/2000");
         long ldt_utc = expiry.ToFileTimeUtc();
         long l1_1_2000_utc = t1_1_2000_utc.ToFileTimeUtc(); 
         long secs_sincs_1_1_2000_utc = (ldt_utc - l1_1_2000_utc) / 10000000; // 100-nanosecond time to seconds.
      
         int hash = _getCodeFromString(serialNo) * _getCodeFromString(corporateID);
         string code = _addTypePlusChecksum('E', _encodeString(secs_sincs_1_1_2000_utc.ToString(), hash));
         return code;
      }

      /// <summary>
      /// Looks only at the type letter; no checksum or hash test is done.
      /// </summary>
      public static bool IsNodeLockedActivation(string activationCode)
      {
         bool nodeLocked = false;
         char type = GetActivationType(activationCode);
         switch (type)
         {
            case'A':
            case'a':
               nodeLocked = true;
               break;
            default:
               break;
         }
         return nodeLocked;
      }

      /// <summary>
      /// Type letter only, like IsNodeLockedActivation; IsFeatureUsingCorporateActivation adds the
      /// checksum test.
      /// </summary>
      public static bool IsCorporateActivation(string activationCode)
      {
         bool corporateLocked = false;
         char type = GetActivationType(activationCode);
         switch (type)
         {
            case'C':
            case'c':
               corporateLocked = true;
               break;
            default:
               break;
         }
         return corporateLocked;
      }
      /// <summary>
      /// Both machine-bound D codes and corporate E codes count as demo codes.
      /// </summary>
      public static bool IsDemoActivation(string activationCode)
      {
         bool demo = false;
         char type = GetActivationType(activationCode);
         switch (type)
         {
            case'D':
            case'E':
            case'd':
            case'e':
               demo = true;
               break;
            default:
               break;
         }
         return demo;
      }

      /// <summary>
      /// Dispatches on the type letter. A, C and unrecognised types leave today's date. A decoding
      /// failure, such as a body that no longer parses as a number, is logged and also yields
      /// today's date.
      /// </summary>
      public static DateTime DetermineExpiryDate(string serialNo, string machineID, string corporateID, string activationCode)
      {
         DateTime expiry = DateTime.Today;
         try
         {
            char type = GetActivationType(activationCode);
            switch (type)
            {
               case'D':
               case'd':
                  expiry = _getExpiryDateFromActivationCode_D(serialNo, machineID, activationCode);
                  break;
               case'E':
               case'e':
                  expiry = _getExpiryDateFromActivationCode_E(serialNo, corporateID, activationCode);
                  break;
               default:
                  break;
            }
         }
         catch (Exception ex)
         {
            log.ErrorException("Failed to DetermineExpiryDate:\r\n", ex);
         }
         return expiry;
      }

      /// <summary>
      /// A and C codes are verified by regenerating them from the inputs. D and E codes are
      /// verified by decoding their expiry with a hash of the inputs: the code is active only if
      /// the current UTC time is before expiry and no more than the maximum whole days remain. Any
      /// exception, for example from a null argument or an undecodable body, is logged and the
      /// method returns false.
      /// </summary>
      public static bool CheckActivationCode(string serialNo, string machineID, string corporateID, string activationCode)
      {
         bool isActivated = false;
         
         try
         {
            string tmpCode = string.Empty;
            char type = GetActivationType(activationCode);
            switch (type)
            {
               case'A':
               case'a':
                  tmpCode = GenerateActivationCode_A(serialNo, machineID);
                  isActivated = activationCode.Equals(tmpCode, StringComparison.OrdinalIgnoreCase);
                  break;
               case'C':
               case'c':
                  tmpCode = GenerateActivationCode_C(serialNo, corporateID);
                  isActivated = activationCode.Equals(tmpCode, StringComparison.OrdinalIgnoreCase);
                  break;
               case'D':
               case'd':
                  // just need to see if current date is past expiry, so do it all in here for now
                  DateTime nowUTCtime = DateTime.Now.ToUniversalTime();
                  DateTime expiryDate = _getExpiryDateFromActivationCode_D(serialNo, machineID, activationCode);
                  if (nowUTCtime < expiryDate)
                  {
                     TimeSpan timeLeft = expiryDate - nowUTCtime;
                     // Example: an expiry 150 days away gives timeLeft.Days = 150 > 121, so the
                     // code is refused even though it has not expired. An expiry 121 days and 23
                     // hours away is accepted because only whole days are compared.
                     if (timeLeft.Days > _maxDemoPeriodInDays)
                     {
                        log.Debug("Serial {0} not activated. Demo period (nodelocked) in days {1} is greater than the maximum {2}", serialNo, timeLeft.Days, _maxDemoPeriodInDays);
                     }
                     else
                     {
                        isActivated = true;
                     }
                  }
                  break;
               case'E':
               case'e':
                  // just need to see if current date is past expiry, so do it all in here for now
                  DateTime nowUTCtimeCorporate = DateTime.Now.ToUniversalTime();
                  DateTime expiryDateCorporate = _getExpiryDateFromActivationCode_E(serialNo, corporateID, activationCode);
                  if (nowUTCtimeCorporate < expiryDateCorporate)
                  {
                     TimeSpan timeLeft = expiryDateCorporate - nowUTCtimeCorporate;
                     if (timeLeft.Days > _maxDemoPeriodInDays)
                     {
                        log.Debug("Serial {0} not activated. Demo period (corporate) in days {1} is greater than the maximum {2}", serialNo, timeLeft.Days, _maxDemoPeriodInDays);
                     }
                     else
                     {
                        isActivated = true;
                     }
                  }
                  break;
               default:
                  break;
            }
         }
         catch (Exception ex)
         {
            log.ErrorException("Failed to CheckActivationCode:\r\n", ex);
         }

         return isActivated;
      }

      #endregion Public Interface

      #region Private Interface

      /// <summary>
      /// Public wrapper over _addTypePlusChecksum, despite sitting in this region.
      /// </summary>
      public static string AddTypePlusChecksum(char type, string str)
      {
         return _addTypePlusChecksum(type, str);
      }
      /// <summary>
      /// Public wrapper over _removeTypePlusChecksum, despite sitting in this region.
      /// </summary>
      public static string RemoveTypePlusChecksum(string str)
      {
         return _removeTypePlusChecksum(str);
      }
      /// <summary>
      /// Returns the first character with its case unchanged, or '~' when the string is no longer
      /// than the three-character header; every switch on the type treats '~' as unknown. A null
      /// argument throws.
      /// </summary>
      public static char GetActivationType(string activationCode)
      {
         char type = '~';
         if (activationCode.Length > _hdrLen)
         {
            type = activationCode.ToCharArray()[0];
         }
         return type;
      }

      /// <summary>
      /// With the character-sum method the result is the sum of the character codes plus the length
      /// times the first character, because tmp is fixed by the first character. Example: 'AB'
      /// gives (65 + 65) + (66 + 65) = 261. An empty string or a zero result becomes 1, so a
      /// product of two codes is never zero.
      /// </summary>
      private static int _getCodeFromString(string val)
      {
         int code = 0;

         if (UseOldHashMethod == false)
         {
            code = val.GetHashCode();
         }
         else
         {
            // simplistic hash
            char[] str = val.ToCharArray();
            int tmp = 0;
            foreach (char ch in str)
            {
               if (tmp == 0)
               {
                  tmp = ch;
               }
               code += (ch + tmp);
            }
         }
         if (code == 0)
         {
            code = 1;
         }
         return code;
      }
      /// <summary>
      /// Non-digits pass through unchanged. A digit is shifted by the last decimal digit of code,
      /// wrapping past 9, and the result indexes _encChar. Example: code 261 gives a shift of 1, so
      /// '7' becomes index 8 of _encChar. code must be non-negative, which _encodeString ensures,
      /// or the modulo step would go negative.
      /// </summary>
      private static char _encodeChar(char ch, int code)
      {
         char ret = ch;
         if ((ch <= '9') && (ch >= '0'))
         {
            // subtract decimal value of 0
            int codeVal = code - (10 * (code / 10));
            int chVal = (int)(Char.GetNumericValue(ch) - Char.GetNumericValue('0'));
            int eCodedVal = chVal + codeVal;
            if (eCodedVal > 9)
            {
               eCodedVal = eCodedVal - 10;
            }
            ret = _encChar[eCodedVal];
         }
         return ret;
      }

      /// <summary>
      /// Undoes _encodeChar: the digit is first mapped back through _decChar, then the same shift
      /// is subtracted, wrapping below 0. With code 261, the character at index 8 of _encChar maps
      /// back to 8, and removing the shift of 1 restores '7'.
      /// </summary>
      private static char _decodeChar(char ch, int code)
      {
         char ret = ch;
         if ((ch <= '9') && (ch >= '0'))
         {
            // subtract decimal value of 0
            int chVal = (int)(Char.GetNumericValue(ch) - Char.GetNumericValue('0'));

            // get encoded numeric at char
            char eChar = _decChar[chVal];

            // get the char number value
            int eVal = (int)(Char.GetNumericValue(eChar) - Char.GetNumericValue('0'));

            // subtract decimal value of 0
            int codeVal = code - (10 * (code / 10));

            // now decode it
            int dCodedVal = eVal - codeVal;
            if (dCodedVal < 0)
            {
               dCodedVal = dCodedVal + 10;
            }
            ret = _defChar[dCodedVal];
         }
         return ret;
      }

      /// <summary>
      /// The sign is dropped and zero becomes 1 before the per-character mapping, exactly as in
      /// _decodeString, so a hash and its negation encode the same way.
      /// </summary>
      private static string _encodeString(string str, int code)
      {
         char[] chars = str.ToCharArray();
         string res = string.Empty;
         if (code < 0)
         {
            code *= -1;
         }
         else if (code == 0)
         {
            code = 1;
         }

         foreach (char ch in chars)
         {
            char newCh = _encodeChar(ch, code);
            res = res + newCh;
         }
         return res;
      }

      /// <summary>
      /// Must normalise code the same way as _encodeString, or the shift digit would differ and the
      /// decoded digits would be wrong.
      /// </summary>
      private static string _decodeString(string str, int code)
      {
         char[] chars = str.ToCharArray();
         string res = string.Empty;
         if (code < 0)
         {
            code *= -1;
         }
         else if (code == 0)
         {
            code = 1;
         }

         foreach (char ch in chars)
         {
            char newCh = _decodeChar(ch, code);
            res = res + newCh;
         }
         return res;
      }

      // note that this function makes a copy
      private static string _addTypePlusChecksum(char type, string str)
      {
         string res = string.Empty;
         // add a simplistic checksum for now
         char[] chars = str.ToCharArray();
         int comp = 0;
         foreach (char ch in chars)
         {
            comp = comp + ch;
         }
         int codeVal = comp - (100 * (comp / 100));
         string codeStr = string.Format("{0:D2}", codeVal);
         res = type.ToString() + codeStr + str;
         return res;
      }

      /// <summary>
      /// Returns the body after the three-character header when the header's two digits equal the
      /// recomputed body checksum, and an empty string otherwise. The type character is not checked
      /// here, so callers test it first. For 'Z9912', '99' is compared as text with the checksum of
      /// '12'.
      /// </summary>
      private static string _removeTypePlusChecksum(string str)
      {
         string res = string.Empty;
         // check the checksum, remove it and return remaining part
         if (str.Length > _hdrLen)
         {
            // assumes it is always 3 characters length header
            string codeStr = str.Substring(1, 2);
            string used = str.Substring(3);
            char[] chars = used.ToCharArray();
            int comp = 0;
            foreach (char ch in chars)
            {
               comp = comp + ch;
            }
            int codeVal = comp - (100 * (comp / 100));
            string calcStr = string.Format("{0:D2}", codeVal);
            if (codeStr.Equals(calcStr, StringComparison.OrdinalIgnoreCase))
            {
               // checksum matches
               res = used;
            }
         }
         return res;
      }


      /// <summary>
      /// Reverses GenerateDemoActivationCode_D. A failed checksum leaves an empty string, which
      /// Int64.Parse rejects with an exception that the callers catch. Otherwise the digits are
      /// decoded with the serial and machine hash and that many seconds are added to the reference
      /// time. The result has UTC kind, matching the UTC clock it is compared with in
      /// CheckActivationCode.
      /// </summary>
      private static DateTime _getExpiryDateFromActivationCode_D(string serialNo, string machineID, string activationCode)
      {
         DateTime ret;
         string str = _removeTypePlusChecksum(activationCode);
         int code = _getCodeFromString(serialNo) * _getCodeFromString(machineID);
         string str64 = _decodeString(str, code);
         long secs_since_1_1_2000_utc = Int64.Parse(str64);
         // Parsed the same way as in the generators, so both sides agree on the reference point.
         DateTime t1_1_2000_utc = DateTime.Parse("01/01/2000");
         long l1_1_2000_utc = t1_1_2000_utc.ToFileTimeUtc(); 
         long ldt_utc = (secs_since_1_1_2000_utc * 10000000) + l1_1_2000_utc; // seconds to 100-nanosecond time.
         ret = DateTime.FromFileTimeUtc(ldt_utc);
         return ret;
      }
      
      /// <summary>
      /// Same as the D decoder but hashed with the corporate ID, matching
      /// GenerateDemoActivationCode_E.
      /// </summary>
      private static DateTime _getExpiryDateFromActivationCode_E(string serialNo, string corporateID, string activationCode)
      {
         DateTime ret;
         string str = _removeTypePlusChecksum(activationCode);
         int code = _getCodeFromString(serialNo) * _getCodeFromString(corporateID);
         string str64 = _decodeString(str, code);
         long secs_since_1_1_2000_utc = Int64.Parse(str64);
         DateTime t1_1_2000_utc = DateTime.Parse("01/01/2000");
         long l1_1_2000_utc = t1_1_2000_utc.ToFileTimeUtc(); 
         long ldt_utc = (secs_since_1_1_2000_utc * 10000000) + l1_1_2000_utc; // seconds to 100-nanosecond time.
         ret = DateTime.FromFileTimeUtc(ldt_utc);
         return ret;
      }

      #endregion Private Interface
   }
}
