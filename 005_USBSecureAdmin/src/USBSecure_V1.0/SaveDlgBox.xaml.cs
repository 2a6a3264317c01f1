/*
 * A self-closing dialog that advances a progress bar on a 250 ms timer. The speed string passed in
 * picks how many ticks it lasts and how far each tick moves the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace USBSecure_V1._0
{
    /// <summary>
    /// Interaktionslogik für SaveDlgBox.xaml
    /// </summary>
    public partial class SaveDlgBox : Window
    {
        public string speed = "slow";
        public int counter;
        public int max_counter = 10;
        public int multiplikator = 10;

        public SaveDlgBox(String speed_arg)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            speed = speed_arg;
            // Unrecognised speeds keep the defaults of 10 ticks and step 10. Example: "fast"
            // closes on the sixth tick, about 1.5 s in, with the bar last set to 120.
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

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
            dispatcherTimer.Start();
            // Stopping the timer on close keeps it from ticking on after the window is gone.
            Closed += (s, e) => dispatcherTimer.Stop();
           
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Closes once counter exceeds max_counter, that is, after max_counter + 1 ticks.
            counter++;
            ProgressBarSave.Value = counter * multiplikator;
            if (counter > max_counter)
                this.Close();
        }

        
    }
}
