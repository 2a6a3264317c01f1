/*
 * Declares the WPF application class; its constructor adds no startup logic.
 */
using System.Windows;

namespace USBSecureAdmin
{
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
