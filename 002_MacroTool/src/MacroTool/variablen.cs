/*
 * Pairs a Name string with a Wert string as plain settable properties; both start null and nothing
 * checks their values.
 */
namespace Send_Keys
{
    public class variablen
    {
        private string privname;

        public string Name
        {
            get { return privname; }
            set { privname = value; }
        }

        private string privwert;

        public string Wert
        {
            get { return privwert; }
            set { privwert = value; }
        }
    }
}
