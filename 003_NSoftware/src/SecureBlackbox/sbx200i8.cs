/*
 * Holds a namespace prefix and URI as two public string fields that start as "". The Prefix and
 * URI properties read and write those fields through Get and Set methods. i makes an empty
 * instance, and j copies both values from another sbx200i8, sending any other source type to
 * sbx200jo.c first.
 */
namespace SecureBlackbox
{
    [sbx200jd("XMLNamespace", 1799, "")]
    public class sbx200i8 : sbx200hl
    {
        // Declarations 
        public string prefix;
        public string uri;

        // Methods 
        public override sbx200hl i()
        {
            sbx200hl result = new sbx200i8();
            return result;
        }

        public override void j(sbx200hl source)
        {
            sbx200i8 self = this;
            if (!(source is sbx200i8))
                sbx200jo.c();
            self.SetPrefix((source as sbx200i8).Prefix);
            self.SetURI((source as sbx200i8).URI);
        }

        public string GetPrefix()
        {
            string result = prefix;
            return result;
        }

        public void SetPrefix(string value)
        {
            prefix = value;
        }

        public string GetURI()
        {
            string result = uri;
            return result;
        }

        public void SetURI(string value)
        {
            uri = value;
        }

        public sbx200i8()
        {
            prefix = "";
            uri = "";
        }

        /// <summary>
        /// Stores both arguments exactly as given, null included, whereas the parameterless
        /// constructor sets both fields to "".
        /// </summary>
        public sbx200i8(string prefix, string uri)
        {
            this.prefix = prefix;
            this.uri = uri;
        }

        public string Prefix
        {
            get
            {
                sbx200i8 self = this;
                return self.GetPrefix();
            }
            set
            {
                sbx200i8 self = this;
                self.SetPrefix(value);
            }
        }

        public string URI
        {
            get
            {
                sbx200i8 self = this;
                return self.GetURI();
            }
            set
            {
                sbx200i8 self = this;
                self.SetURI(value);
            }
        }

    }

}
