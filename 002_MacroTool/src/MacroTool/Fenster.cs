/*
 * Holds a native handle, a Title string and a ParentHandle as plain settable properties, with no
 * validation or behaviour.
 */
namespace Send_Keys
{
    public class Fenster
    {
        private System.IntPtr privhandle;

        public System.IntPtr Handle
        {
            get { return privhandle; }
            set { privhandle = value; }
        }

        private string privtitle;

        public string Title
        {
            get { return privtitle; }
            set { privtitle = value; }
        }

        /// <summary>
        /// Starts as IntPtr.Zero until ParentHandle is assigned.
        /// </summary>
        private System.IntPtr privparent;

        public System.IntPtr ParentHandle
        {
            get { return privparent; }
            set { privparent = value; }
        }
    }
}
