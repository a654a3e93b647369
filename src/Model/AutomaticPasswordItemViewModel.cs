/*
 * Holds one named element and its value for the automatic password list, and raises a change
 * notification for each bindable property through ModelBase. The value shown to the user is worked
 * out on each read. When Type is exactly "password" it is masked through PassWordConverter;
 * otherwise the raw ElementValue is returned. Setting ElementValue or Type raises the EncrptValue
 * notification, so bindings re-read that derived form.
 */
namespace NORROLIO.Model
{
    using Common;
    using Common.Converter;

    public class AutomaticPasswordItemViewModel : ModelBase
    {
        const string PassWordType = "password";
        public string elementName = string.Empty;

        public string ElementName
        {
            get
            {
                return this.elementName;
            }

            set
            {
                if (this.elementName != value)
                {
                    this.elementName = value;
                    this.OnPropertyChanged("ElementName");
                }
            }
        }

        public string elementValue = string.Empty;

        public string ElementValue
        {
            get
            {
                return this.elementValue;
            }

            set
            {
                if (this.elementValue != value)
                {
                    this.elementValue = value;
                    // Passing the raw value through the EncrptValue setter raises its change
                    // notification. The getter does not return this stored copy.
                    this.EncrptValue = value;
                    this.OnPropertyChanged("ElementValue");
                }
            }
        }

        private PassWordConverter passWordConverter = new PassWordConverter();
        private string encrptValue = string.Empty;

        public string EncrptValue
        {
            get
            {
                // The comparison is ordinal and case-sensitive, so a Type of "Password" shows the
                // raw value. With Type "password" and an ElementValue of "abcd", a read gives
                // "****"; an empty value gives "********".
                if (this.Type == PassWordType)
                {
                    // The converter reads only its first argument, so null is passed for the rest.
                    return this.passWordConverter.Convert(this.ElementValue, null, null, null) as string;
                }
                else
                {
                    return this.ElementValue;
                }
            }

            set
            {
                if (this.encrptValue != value)
                {
                    this.encrptValue = value;
                    this.OnPropertyChanged("EncrptValue");
                }
            }
        }

        public string Id = string.Empty;

        public string ID
        {
            get
            {
                return this.Id;
            }

            set
            {
                if (this.Id != value)
                {
                    this.Id = value;
                    this.OnPropertyChanged("ID");
                }
            }
        }

        public string type = string.Empty;

        public string Type
        {
            get
            {
                return this.type;
            }

            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.OnPropertyChanged("Type");
                    // The display form depends on Type, so it changes with it.
                    this.OnPropertyChanged("EncrptValue");
                }
            }
        }

        private string name = string.Empty;

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public AutomaticPasswordItemViewModel(string elementName, string elementValue)
        {
            this.ElementName = elementName;
            this.ElementValue = elementValue;
        }

        /// <summary>
        /// The fields already start empty, so chaining with empty strings changes nothing and
        /// raises no notifications.
        /// </summary>
        public AutomaticPasswordItemViewModel()
            : this(string.Empty, string.Empty)
        {
        }
    }
}
