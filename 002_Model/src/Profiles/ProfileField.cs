/*
 * Wraps one named value of a Profile for data binding. Reads go straight to the profile's string
 * indexer. Writes first check the text against the field's type label, put a default in place of
 * input that does not parse, record a type code on the profile and raise change notification. The
 * constructor sets Profile and FieldName, which FieldValue depends on.
 */
namespace Model.Profiles {
    using Infrastructure;
    using System;

    public class ProfileField : Microsoft.Practices.Prism.ViewModel.NotificationObject {
        /// <summary>
        /// These are only out targets for the TryParse calls below; the parsed numbers are thrown
        /// away and the text (or a default) is what gets stored.
        /// </summary>
        private int _checkint;
        private long _checklong;
        private float _checkfloat;
        private DateTime _checkdatetime;

        private Profile profile;
        public Profile Profile {
            get { return this.profile; }
            set {
                  this.profile = value;
                  base.RaisePropertyChanged(() => this.Profile);
                }
            }

        private string fieldName;
        public string FieldName {
            get { return this.fieldName; }
            set {
                  this.fieldName = value;
                  base.RaisePropertyChanged(() => this.FieldName);
                }
            }

        /// <summary>
        /// Nothing is cached here: each read goes to Profile[FieldName], so Profile and FieldName
        /// must be set before it is read.
        /// </summary>
        public string FieldValue {
            get { return this.Profile[this.FieldName]; }
            set {

                // valueFieldtype is set on the profile just before each write. Accepted numeric
                // text is stored exactly as typed; for example "12a" under the int label stores
                // "0", and "abc" under the float label stores "0.00".
                switch (this.fieldType) {
                    case "整数型":
                        Profile.valueFieldtype = "int";
                        this.Profile[this.FieldName] = int.TryParse(value,out _checkint)==true? value:"0";
                        break;
                    case "长整型":
                        Profile.valueFieldtype = "long";
                        this.Profile[this.FieldName] = long.TryParse(value, out _checklong) == true ? value : "0";
                        break;
                    case "日期型":
                        Profile.valueFieldtype = "datetime";
                        // Parseable dates are rewritten as yyyy-MM-dd; anything else becomes
                        // DateHelper.MinValue in the same format.
                        this.Profile[this.FieldName] =DateTime.TryParse(value, out _checkdatetime)==true? DateTime.Parse(value).ToString("yyyy-MM-dd") : DateHelper.MinValue.ToString("yyyy-MM-dd");
                        break;
                    case "浮点型":
                        Profile.valueFieldtype = "float";
                        this.Profile[this.FieldName] =float.TryParse(value, out _checkfloat)==true? value : "0.00";
                        break;
                    // Any label not matched above, including the constructor's default one, lands
                    // here and is stored as text code "chr".
                    default:
                        Profile.valueFieldtype = "chr";
                        this.Profile[this.FieldName] = StringHelper.IsNullOrWhiteSpace(value) ?"": value;
                        break;
                }
                base.RaisePropertyChanged(() => this.FieldValue);
            }
        }

        private string fieldType;
        public string FieldType {
            get { return this.fieldType; }
            set {
                this.fieldType = value;
                base.RaisePropertyChanged(() => this.FieldType);
            }
        }

        public ProfileField(Profile profile,string fieldName, string fieldType="字符型") {
            this.Profile = profile;
            this.FieldName = fieldName;
            this.FieldType = fieldType;
        }
    }


}
