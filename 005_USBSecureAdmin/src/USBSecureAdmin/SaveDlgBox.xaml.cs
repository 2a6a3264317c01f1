/*
 * Shows a progress bar that advances on a 250 ms timer and closes itself after a tick count chosen
 * by a speed name.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace USBSecureAdmin
{
    public partial class SaveDlgBox : Window
    {
        public string speed = "slow";
        public int max_counter = 10;
        public int multiplikator = 10;
        public int counter;

        public SaveDlgBox(string speed_arg)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // "fast" fills 5×20 = 100 at tick 5 and closes at tick 6, about 1.5 s; an unknown name
            // keeps the defaults 10 and 10.
            speed = speed_arg;
            if (speed == "fast")
            {
                max_counter = 5;
                multiplikator = 20;
            }
            
            if (speed == "slow")
            {
                max_counter = 15;
                multiplikator = 8;
            }
            
            if (speed == "veryslow")
            {
                max_counter = 25;
                multiplikator = 4;
            }
            
            if (speed == "veryveryslow")
            {
                max_counter = 35;
                multiplikator = 3;
            }

            DispatcherTimer myclock = new DispatcherTimer();
            myclock.Tick += new EventHandler(dispatcherTimer_Tick);
            myclock.Interval = new TimeSpan(0, 0, 0, 0, 250);
            myclock.Start();
            // Stops the timer once the window is closed.
            Closed += (s, e) => myclock.Stop();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            counter = counter + 1;
            ProgressBarSave.Value = counter * multiplikator;
            // Closes on the first tick after max_counter, i.e. tick max_counter + 1.
            if (counter > max_counter)
            {
                this.Close();
            }
        }
    }
}
