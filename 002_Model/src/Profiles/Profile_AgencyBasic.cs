/*
 * Maps the agency basics profile table to typed string properties. Records are selected by a
 * basic_id filter that setId installs. Each getter reads the base indexer and turns any exception
 * into an empty string, so a missing column reads as "".
 */
namespace Model.Profiles {
    using Infrastructure;
    using Model.DatabaseObjects;
    using System.Collections.Generic;
   
    public class Profile_AgencyBasic : Profile {
        public const string TABLE_NAME = "agency_basics_profile";
        /// <summary>
        /// This is a public static mutable field, so assigning it changes the connection name for
        /// every instance constructed afterwards.
        /// </summary>
        public static string CONNECTIONSTRING = "evdenexweb";



        /// <summary>
        /// Both constructors call __construct with the same connection and table. The filter is set
        /// only for ids above zero, so 0 or negative ids leave _filters as the base class set it. A
        /// call with no arguments binds to the parameterless overload below.
        /// </summary>
        public Profile_AgencyBasic(long basic_id = 0) {
            __construct(Profile_AgencyBasic.CONNECTIONSTRING, Profile_AgencyBasic.TABLE_NAME);
            if (basic_id > 0) {
                setId(basic_id);
                }
            }

        public Profile_AgencyBasic() {
            __construct(Profile_AgencyBasic.CONNECTIONSTRING, Profile_AgencyBasic.TABLE_NAME);
            }

        /// <summary>
        /// This replaces the whole filter dictionary with the single basic_id key rather than
        /// adding to it.
        /// </summary>
        public void setId(long basic_id) {
            _filters = new Dictionary<string, string>() { { "basic_id", basic_id.ToString() } };
            }

        /// <summary>
        /// Each of these properties follows the same pattern: the getter swallows any indexer
        /// exception and returns "", and the setter writes to the column of the same lowercase
        /// name.
        /// </summary>
        public string Title {
            get { try { return this["title"]; } catch { return ""; } }
            set { this["title"] = value; }
            }

        public string Tel {
            get { try { return this["tel"]; } catch { return ""; } }
            set { this["tel"] = value; }
            }

        public string Counters1 {
            get { try { return this["counters1"]; } catch { return ""; } }
            set { this["counters1"] = value; }
            }

        public string Counters2 {
            get { try { return this["counters2"]; } catch { return ""; } }
            set { this["counters2"] = value; }
            }

        public string Shopaddress {
            get { try { return this["shopaddress"]; } catch { return ""; } }
            set { this["shopaddress"] = value; }
            }

        public string Fax {
            get { try { return this["fax"]; } catch { return ""; } }
            set { this["fax"] = value; }
            }

        public string BankName {
            get { try { return this["bankname"]; } catch { return ""; } }
           
            }

        public string BankAccountName {
            get { try { return this["bankaccountname"]; } catch { return ""; } }
            set { this["bankaccountname"] = value; }
            }

        public string BankAccountNumber {
            get { try { return this["bankaccountnumber"]; } catch { return ""; } }
            set { this["bankaccountnumber"] = value; }
            }
        }
    }
