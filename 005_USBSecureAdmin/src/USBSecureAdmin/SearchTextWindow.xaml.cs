/*
 * Runs a find-and-replace dialog over the main window's TextBoxAusgabe, keeping its search state
 * in fields that are also shared with MainWindow. The constructor places the dialog, translates
 * its labels, prepares the highlight brush and disables most main window controls. Closing
 * re-enables them and restores the caret. TextSelection does the searching: its first call after
 * any reset searches from textBoxAusgabeCursorStartPos, and each call selects the match found
 * earlier and finds the next one ahead of time. Changes to the search text, direction or text
 * content, and every replace, reset firstTime and newStartIndx so the next search starts over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace USBSecureAdmin
{
    /// <summary>
    /// Interaction logic for SearchTextWindow.xaml
    /// </summary>
    public partial class SearchTextWindow : Window
    {
        // MainWindow Referenz
        public MainWindow mainWindowRef = (MainWindow)Application.Current.MainWindow;

        // Finde die Position des eingegebenen Textes
        public static int newStartIndx = 0;
        /// <summary>
        /// True means the next TextSelection call must run the first search from the start
        /// position. Being static, it and newStartIndx are shared by every instance of this window.
        /// </summary>
        public static bool firstTime = true;
        /// <summary>
        /// Holds the slice of the box text being searched, so an index found in it is relative to
        /// the slice and must be shifted back to an absolute position.
        /// </summary>
        private string newText = "";
        public int oldIndx = 0;
        /// <summary>
        /// Absolute index of the match that the next TextSelection call will select; a negative
        /// value after the first search means nothing was found.
        /// </summary>
        public int startIndx = 0;
        /// <summary>
        /// Start of the match currently selected, used by ButtonReplace_Click; -1 means there is no
        /// match to replace, and every reset path sets it back to -1.
        /// </summary>
        public int startIndxForRemove = -1;

        // Farb-Definitionen der TextBoxAusgabe
        public System.Windows.Media.Brush TextBoxAusgabeSelectionBrush;

        /// <summary>
        /// Read from Application.Current.MainWindow when the instance is created, just like
        /// mainWindowRef, so both fields point to the same window and are used interchangeably.
        /// </summary>
        MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;

        public SearchTextWindow()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Places the dialog flush with the owner's right edge and centres it vertically; for
            // example, owner Left 100 and Width 800 with a dialog Width of 300 gives Left 600.
            this.Left = (Application.Current.MainWindow.Left + Application.Current.MainWindow.Width) - this.Width;
            this.Top = Application.Current.MainWindow.Top + (Application.Current.MainWindow.Height - this.Height) / 2;
            ButtonSearch.IsEnabled = false;
            ButtonReplace.IsEnabled = false;
            ButtonReplaceAll.IsEnabled = false;
            TextBoxSearch.Text = "";

            // reset search direction
            RadioButtonSearchDown.IsChecked = true;

            // Set the "work start position"
            if ((myMainWindow.textBoxAusgabeCursorStartPos <= 0) || (myMainWindow.textBoxAusgabeCursorStartPos != myMainWindow.TextBoxAusgabe.SelectionStart))
            {
                // After this check the start position always equals the current caret position: it
                // is overwritten when it is zero or less, and also when it differs from the caret.
                myMainWindow.textBoxAusgabeCursorStartPos = myMainWindow.TextBoxAusgabe.SelectionStart;
            }

            // move textbox cursor to show the visual cursor
            myMainWindow.TextBoxAusgabe.ScrollToVerticalOffset(myMainWindow.TextBoxAusgabe.VerticalOffset);

            #region Language Settings of Subdialog SearchTextWindow
            // The German strings act as lookup keys; GetLanguageString returns the English text
            // unless the main window's language is "german".
            Title = GetLanguageString("Suchen");
            LabelSearch.Content = GetLanguageString("Suchen nach:");
            LabelReplace.Content = GetLanguageString("Ersetzen durch:");
            ButtonSearch.Content = GetLanguageString("Weitersuchen");
            GroupBoxSearchDirection.Header = GetLanguageString("Suchrichtung");
            RadioButtonSearchDown.Content = GetLanguageString("Nach unten");
            RadioButtonSearchUp.Content = GetLanguageString("Nach oben");
            ButtonReplace.Content = GetLanguageString("Ersetzen");
            ButtonReplaceAll.Content = GetLanguageString("Alle ersetzen");
            ButtonCancel.Content = GetLanguageString("Abbrechen");
            CheckBoxCaseSensitive.Content = GetLanguageString("Groß-/Kleinschreibung");
            #endregion

            // Refresh saves the box's current highlight brush and hides its placeholder selection;
            // ClearValue then drops the local brush so the box's normal brush applies again.
            RefreshTextBoxSelection();
            myMainWindow.TextBoxAusgabe.ClearValue(TextBox.SelectionBrushProperty);

            if (myMainWindow.textBoxSearchText == "")
            {
                TextBoxSearch.Focus();
            }
            else
            {
                // Setting Text raises TextBoxSearch_TextChanged, which resets the search state and
                // writes the text back to textBoxSearchText; selecting it all lets new typing
                // replace it.
                TextBoxSearch.Text = myMainWindow.textBoxSearchText;
                TextBoxSearch.Focus();
                TextBoxSearch.Select(0, TextBoxSearch.Text.Length);
            }

            // Main window controls stay disabled while the dialog is open;
            // SearchWindowClosingEvent turns them back on.
            EnableControls(false);
        }

        /// <summary>
        /// Each call selects the match found by the earlier call and then finds the next one. Trace
        /// for "abcabc", search "bc", downward, start 0: the first search gives startIndx 1 and
        /// selects (1,2). The next slice is "abc", so newStartIndx is 1 and startIndx becomes 1+1+2
        /// = 4. The second call selects (4,2); the slice "" gives newStartIndx -1. The third call
        /// then shows the not-found message.
        /// </summary>
        public void TextSelection(string searchedText)
        {
            string curText = mainWindowRef.TextBoxAusgabe.Text;
            string s1 = searchedText;
            bool searchDown = (bool)RadioButtonSearchDown.IsChecked;
            bool caseSens = (bool)CheckBoxCaseSensitive.IsChecked;

            if (myMainWindow.gl_TextHasChangedforSearch == true)
            {
                // Text changed elsewhere makes the stored indexes stale, so the search state is
                // reset and firstTime becomes true again.
                RefreshTextBoxSelection(); myMainWindow.gl_TextHasChangedforSearch = false;
            }

            if (firstTime == true)
            {
                newText = curText;
                // Refresh made the highlight transparent; the brush saved there is put back so the
                // match becomes visible.
                myMainWindow.TextBoxAusgabe.SelectionBrush = TextBoxAusgabeSelectionBrush;
                if (searchDown)
                {
                    if (myMainWindow.textBoxAusgabeCursorStartPos > 0)
                    {
                        // Downward search looks only at the text after the start position, then
                        // adds that position back to turn the slice index into an absolute one.
                        newText = newText.Substring(myMainWindow.textBoxAusgabeCursorStartPos);
                        if (caseSens)
                        {
                            startIndx = newText.IndexOf(searchedText);
                            if (startIndx >= 0) { startIndx = startIndx + myMainWindow.textBoxAusgabeCursorStartPos; }
                        }
                        else
                        {
                            startIndx = newText.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase);
                            if (startIndx >= 0) { startIndx = startIndx + myMainWindow.textBoxAusgabeCursorStartPos; }
                        }
                    }
                    else
                    {
                        newText = newText.Substring(myMainWindow.TextBoxAusgabe.SelectionStart);
                        if (caseSens)
                        {
                            startIndx = newText.IndexOf(searchedText);
                        }
                        else
                        {
                            startIndx = newText.IndexOf(searchedText, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }
                else // search up
                {
                    if (myMainWindow.textBoxAusgabeCursorStartPos > 0)
                    {
                        // Upward search looks only at the text before the start position;
                        // LastIndexOf gives the nearest earlier match, already absolute because
                        // the slice starts at 0.
                        newText = newText.Substring(0, myMainWindow.textBoxAusgabeCursorStartPos);
                        if (caseSens)
                        {
                            startIndx = newText.LastIndexOf(searchedText);
                        }
                        else
                        {
                            startIndx = newText.LastIndexOf(searchedText, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                    else
                    {
                        newText = newText.Substring(0, myMainWindow.TextBoxAusgabe.SelectionStart);
                        if (caseSens)
                        {
                            startIndx = newText.LastIndexOf(searchedText);
                        }
                        else
                        {
                            startIndx = newText.LastIndexOf(searchedText, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }

                firstTime = false;
                oldIndx = startIndx;
            }

            int len = s1.Length;

            // newStartIndx must be checked too: in downward mode a failed lookahead of -1 still
            // leaves startIndx non-negative once the offsets are added.
            if ((startIndx < 0) || (newStartIndx < 0))
            {
                TextBoxReplace.Text = "";
                // Selection (0,1) is the invisible placeholder set by Refresh, so it is kept
                // hidden; a real one-character match at index 0 also meets this test.
                if ((myMainWindow.TextBoxAusgabe.SelectionStart == 0) && (myMainWindow.TextBoxAusgabe.SelectionLength == 1))
                {
                    myMainWindow.TextBoxAusgabe.SelectionBrush = System.Windows.Media.Brushes.Transparent;
                }
                // The message is built the same way as the dynamic key in GetLanguageString, which
                // matches only while searchedText equals TextBoxSearch.Text.
                System.Windows.MessageBox.Show(GetLanguageString("\"" + searchedText + "\" kann nicht gefunden werden."), GetLanguageString("Suche"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                TextBoxSearch.Focus();
                TextBoxSearch.Select(0, TextBoxSearch.Text.Length);
                return;
            }

            try
            {
                // If the index or length falls outside the text, Select throws; the error is shown
                // and the method goes on.
                mainWindowRef.TextBoxAusgabe.Select(startIndx, len); // select the text, show everything
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }

            // Kept so ButtonReplace_Click knows where the selected match begins.
            startIndxForRemove = startIndx;

            // The next slice lies past the match end when searching down, or before the match
            // start when searching up, so the same match is not found again.
            if (searchDown)
            {
                newText = curText.Substring(startIndx + len);
            }
            else
            {
                newText = curText.Substring(0, startIndx);
            }

            if ((bool)CheckBoxCaseSensitive.IsChecked == true)
            {
                if (searchDown)
                {
                    newStartIndx = newText.IndexOf(s1);
                }
                else
                {
                    newStartIndx = newText.LastIndexOf(s1);
                }
            }
            else
            {
                if (searchDown)
                {
                    newStartIndx = newText.IndexOf(s1, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    newStartIndx = newText.LastIndexOf(s1, StringComparison.OrdinalIgnoreCase);
                }
            }
            // Converts the lookahead back to an absolute index: downward slices begin at
            // startIndx+len, while upward slices begin at 0 and need no offset.
            if (searchDown)
            {
                oldIndx = startIndx;
                startIndx = newStartIndx + startIndx + len;
            }
            else
            {
                startIndx = newStartIndx;
                oldIndx = newStartIndx;
            }

            // The selection start becomes the new start position, used if the search restarts
            // after a reset.
            myMainWindow.textBoxAusgabeCursorStartPos = myMainWindow.TextBoxAusgabe.SelectionStart;
            TextBoxSearch.Focus();
            TextBoxSearch.Select(0, TextBoxSearch.Text.Length);
            myMainWindow.Activate();
            // Activating the main window first, then this dialog, leaves the dialog as the active
            // window, with focus in the search box.
            this.Activate();

            ScrollToSelectedPosition();
        }

        /// <summary>
        /// Scrolls so the selection sits in the middle of the viewport. The rectangles are relative
        /// to the current view. For example, Top 400, Bottom 420, ViewportHeight 200 and offset 100
        /// give (400+420-200)/2+100 = 410.
        /// </summary>
        private void ScrollToSelectedPosition()
        {
            // Scroll to selected position ------
            var rectBegin = myMainWindow.TextBoxAusgabe.GetRectFromCharacterIndex(myMainWindow.TextBoxAusgabe.SelectionStart);
            var rectEnd = myMainWindow.TextBoxAusgabe.GetRectFromCharacterIndex(myMainWindow.TextBoxAusgabe.SelectionStart + myMainWindow.TextBoxAusgabe.SelectionLength);
            myMainWindow.TextBoxAusgabe.ScrollToVerticalOffset(((rectBegin.Top + rectEnd.Bottom - myMainWindow.TextBoxAusgabe.ViewportHeight) / 2 + myMainWindow.TextBoxAusgabe.VerticalOffset));
            // ----------------------------------
        }

        /// <summary>
        /// Returns the input unchanged when the language is "german" or no key matches exactly;
        /// otherwise it returns the matching English text. Each branch returns at once, so the
        /// first match wins.
        /// </summary>
        public string GetLanguageString(string ToTranslate)
        {
            String TransString = ToTranslate;
            if (myMainWindow.USBSecure_Language != "german")
            {
                if (ToTranslate == "Suchen") { TransString = "Find"; return TransString; }
                if (ToTranslate == "Suchen nach:") { TransString = "Search for:"; return TransString; }
                if (ToTranslate == "Ersetzen durch:") { TransString = "Replace by:"; return TransString; }
                if (ToTranslate == "Weitersuchen") { TransString = "Find"; return TransString; }
                if (ToTranslate == "Suchrichtung") { TransString = "Search direction"; return TransString; }
                if (ToTranslate == "Nach unten") { TransString = "down"; return TransString; }
                if (ToTranslate == "Nach oben") { TransString = "up"; return TransString; }
                if (ToTranslate == "Ersetzen") { TransString = "Replace"; return TransString; }
                if (ToTranslate == "Alle ersetzen") { TransString = "Replace all"; return TransString; }
                if (ToTranslate == "Abbrechen") { TransString = "Cancel"; return TransString; }
                if (ToTranslate == "Groß-/Kleinschreibung") { TransString = "Case sensitive"; return TransString; }
                if (ToTranslate == "Kein Eintrag gefunden!") { TransString = "Entry not found!"; return TransString; }
                // This key is built from the current search text, so it matches only the message
                // that TextSelection builds for that same text.
                if (ToTranslate == "\"" + TextBoxSearch.Text + "\" kann nicht gefunden werden.") { TransString = "\"" + TextBoxSearch.Text + "\" could not be found."; return TransString; }
                if (ToTranslate == "Suche") { TransString = "Search"; return TransString; }
                if (ToTranslate == "Ende erreicht!") { TransString = "Reached end of file!"; return TransString; }
                if (ToTranslate == "Ende") { TransString = "End of file"; return TransString; }
            }
            return TransString;
        }

        /// <summary>
        /// textBoxSearchText is kept equal to TextBoxSearch.Text by TextBoxSearch_TextChanged. The
        /// replace box is enabled only once a match has been selected.
        /// </summary>
        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            TextSelection(myMainWindow.textBoxSearchText);
            if (startIndxForRemove > -1)
            {
                TextBoxReplace.IsEnabled = true;
            }
        }

        /// <summary>
        /// Any edit of the search text restarts the search and clears startIndxForRemove, so
        /// Replace cannot act on a match of the old text. The text is also stored in the main
        /// window so the next dialog can prefill it.
        /// </summary>
        private void TextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBoxSearch.Text == "")
            {
                ButtonSearch.IsEnabled = false;
                ButtonReplace.IsEnabled = false;
                ButtonReplaceAll.IsEnabled = false;
            }
            else
            {
                ButtonSearch.IsEnabled = true;
                TextBoxSearch.IsEnabled = true;
                // Replace buttons need both a search text and a non-empty replacement text.
                if (TextBoxReplace.Text != "")
                {
                    ButtonReplace.IsEnabled = true;
                    ButtonReplaceAll.IsEnabled = true;
                }
                newStartIndx = 0;
                firstTime = true;
            }
            startIndxForRemove = -1;
            myMainWindow.textBoxSearchText = TextBoxSearch.Text;
        }

        /// <summary>
        /// Replace buttons stay disabled while the replacement text is empty, so matches cannot be
        /// replaced by nothing from this dialog.
        /// </summary>
        private void TextBoxReplace_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBoxReplace.Text == "")
            {
                ButtonReplace.IsEnabled = false;
                ButtonReplaceAll.IsEnabled = false;
            }
            else
            {
                ButtonReplace.IsEnabled = true;
                ButtonReplaceAll.IsEnabled = true;
            }
        }

        private void ButtonReplace_Click(object sender, RoutedEventArgs e)
        {
            string s1 = TextBoxSearch.Text;

            // The presence check ignores case through ToLower; the edit itself relies on
            // startIndxForRemove, the start of the match that TextSelection last selected.
            if (mainWindowRef.TextBoxAusgabe.Text.ToLower().Contains(s1.ToLower()) && (startIndxForRemove > -1))
            {
                var temp = new StringBuilder(mainWindowRef.TextBoxAusgabe.Text);
                // Removes exactly as many characters as the search text has at the match start,
                // then inserts the replacement at the same index.
                temp.Remove(startIndxForRemove, s1.Length);
                temp.Insert(startIndxForRemove, TextBoxReplace.Text);
                mainWindowRef.TextBoxAusgabe.Text = temp.ToString();

                // The text has changed, so all indexes are reset and the next search starts over
                // from the stored start position.
                RefreshTextBoxSelection();
            }
        }

        private void ButtonReplaceAll_Click(object sender, RoutedEventArgs e)
        {
            bool Found;
            string s1 = TextBoxSearch.Text;

            if ((bool)CheckBoxCaseSensitive.IsChecked == true)
            {
                // Case-sensitive mode uses ordinal Contains and Replace; case-insensitive mode
                // tests with the current culture and replaces with a regex.
                Found = mainWindowRef.TextBoxAusgabe.Text.Contains(TextBoxSearch.Text);
            }
            else
            {
                Found = CultureInfo.CurrentCulture.CompareInfo.IndexOf(mainWindowRef.TextBoxAusgabe.Text, TextBoxSearch.Text, CompareOptions.IgnoreCase) >= 0;
            }

            if (Found)
            {
                if ((bool)CheckBoxCaseSensitive.IsChecked == true)
                {
                    mainWindowRef.TextBoxAusgabe.Text = mainWindowRef.TextBoxAusgabe.Text.Replace(TextBoxSearch.Text, TextBoxReplace.Text);
                }
                else
                {
                    // The pattern is escaped so it matches literally, and each "$" in the
                    // replacement is doubled, because regex replacement text treats "$" as a
                    // substitution marker.
                    mainWindowRef.TextBoxAusgabe.Text = Regex.Replace(mainWindowRef.TextBoxAusgabe.Text, Regex.Escape(TextBoxSearch.Text), TextBoxReplace.Text.Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
            }
            // Runs whether or not anything was replaced, so the search state resets after every
            // Replace All click.
            RefreshTextBoxSelection();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises SearchWindowClosingEvent, which undoes the dialog's changes to the
            // main window.
            Close();
        }

        private void CheckBoxWay_Changed(object sender, RoutedEventArgs e)
        {
            // Search options changed, so the lookahead is discarded and the next click searches
            // again from the start position.
            firstTime = true;
            newStartIndx = 0;
        }

        /// <summary>
        /// Selects the first character with a transparent brush as an invisible placeholder, after
        /// saving the brush in use at call time. It resets all search state and clamps the start
        /// position to the text length, so later Substring calls stay in range; for example, start
        /// 50 with 30 characters becomes 30.
        /// </summary>
        public void RefreshTextBoxSelection()
        {
            myMainWindow.TextBoxAusgabe.Focus();
            myMainWindow.TextBoxAusgabe.Select(0, 1);
            TextBoxAusgabeSelectionBrush = myMainWindow.TextBoxAusgabe.SelectionBrush;
            myMainWindow.TextBoxAusgabe.SelectionBrush = System.Windows.Media.Brushes.Transparent;
            firstTime = true;
            newStartIndx = 0;
            startIndxForRemove = -1;
            myMainWindow.textBoxAusgabeCursorStartPos = Math.Min(myMainWindow.textBoxAusgabeCursorStartPos, myMainWindow.TextBoxAusgabe.Text.Length);
        }

        private void SearchWindowClosingEvent(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The local brush is dropped so later selections in the main box use its normal
            // highlight again.
            myMainWindow.TextBoxAusgabe.ClearValue(TextBox.SelectionBrushProperty);
            // Removes the placeholder selection (0,1) that Refresh left behind.
            if ((myMainWindow.TextBoxAusgabe.SelectionStart == 0) && (myMainWindow.TextBoxAusgabe.SelectionLength == 1))
            {
                myMainWindow.TextBoxAusgabe.Select(0, 0);
            }
            myMainWindow.textBoxSearchText = TextBoxSearch.Text;
            // If the caret is at 0, most likely from a reset, it is returned to the stored start
            // position.
            if (myMainWindow.TextBoxAusgabe.SelectionStart == 0)
            {
                myMainWindow.TextBoxAusgabe.SelectionStart = myMainWindow.textBoxAusgabeCursorStartPos;
                myMainWindow.TextBoxAusgabe.SelectionLength = 0;
                // refresh the visual cursor
                myMainWindow.TextBoxAusgabe.ScrollToVerticalOffset(myMainWindow.TextBoxAusgabe.VerticalOffset);
            }
            myMainWindow.textBoxAusgabeCursorStartPos = myMainWindow.TextBoxAusgabe.SelectionStart;
            
            // Turns the main window controls back on; EnableControls also calls ChangeButtonStatus
            // when enabling.
            EnableControls(true);
            
            myMainWindow.Activate();
            myMainWindow.TextBoxAusgabe.SelectionStart = myMainWindow.textBoxAusgabeCursorStartPos;
        }

        private void RadioButtonSearchDown_CheckChanged(object sender, RoutedEventArgs e)
        {
            // The next downward search starts after the end of the current selection, so the
            // selected match is skipped.
            myMainWindow.textBoxAusgabeCursorStartPos = myMainWindow.TextBoxAusgabe.SelectionStart + myMainWindow.TextBoxAusgabe.SelectionLength;
            firstTime = true;
            newStartIndx = 0;
        }

        private void RadioButtonSearchUp_CheckChanged(object sender, RoutedEventArgs e)
        {
            // The next upward search covers only the text before the current selection start.
            myMainWindow.textBoxAusgabeCursorStartPos = myMainWindow.TextBoxAusgabe.SelectionStart;
            firstTime = true;
            newStartIndx = 0;
        }

        /// <summary>
        /// Sets each listed main window control to the given state, writing IsEnabled only when it
        /// differs. On enable, ChangeButtonStatus lets the main window set its own button state
        /// afterwards.
        /// </summary>
        private void EnableControls(bool switcher)
        {
            if (mainWindowRef.ImageSave.IsEnabled != switcher) { mainWindowRef.ImageSave.IsEnabled = switcher; }
            if (mainWindowRef.ImageSaveNecessary.IsEnabled != switcher) { mainWindowRef.ImageSaveNecessary.IsEnabled = switcher; }
            if (myMainWindow.ImageNewUser.IsEnabled != switcher) { myMainWindow.ImageNewUser.IsEnabled = switcher; }
            if (myMainWindow.ImageDeleteUser.IsEnabled != switcher) { myMainWindow.ImageDeleteUser.IsEnabled = switcher; }
            if (myMainWindow.ImageRestore.IsEnabled != switcher) { myMainWindow.ImageRestore.IsEnabled = switcher; }
            if (myMainWindow.ImageEditor.IsEnabled != switcher) { myMainWindow.ImageEditor.IsEnabled = switcher; }
            if (myMainWindow.ListBoxWahl.IsEnabled != switcher) { myMainWindow.ListBoxWahl.IsEnabled = switcher; }
            if (myMainWindow.mnuMenu.IsEnabled != switcher) { myMainWindow.mnuMenu.IsEnabled = switcher; }
            if (myMainWindow.ImageUSB.IsEnabled != switcher) { myMainWindow.ImageUSB.IsEnabled = switcher; }
            if (myMainWindow.ImageCD.IsEnabled != switcher) { myMainWindow.ImageCD.IsEnabled = switcher; }
            if (myMainWindow.ImageEsata.IsEnabled != switcher) { myMainWindow.ImageEsata.IsEnabled = switcher; }
            if (myMainWindow.ImageFireWire.IsEnabled != switcher) { myMainWindow.ImageFireWire.IsEnabled = switcher; }
            if (myMainWindow.ImageFloppy.IsEnabled != switcher) { myMainWindow.ImageFloppy.IsEnabled = switcher; }
            if (myMainWindow.ImageSdCard.IsEnabled != switcher) { myMainWindow.ImageSdCard.IsEnabled = switcher; }
            if (myMainWindow.ImageUSBActive.IsEnabled != switcher) { myMainWindow.ImageUSBActive.IsEnabled = switcher; }
            if (myMainWindow.ImageCDActive.IsEnabled != switcher) { myMainWindow.ImageCDActive.IsEnabled = switcher; }
            if (myMainWindow.ImageEsataActive.IsEnabled != switcher) { myMainWindow.ImageEsataActive.IsEnabled = switcher; }
            if (myMainWindow.ImageFireWireActive.IsEnabled != switcher) { myMainWindow.ImageFireWireActive.IsEnabled = switcher; }
            if (myMainWindow.ImageFloppyActive.IsEnabled != switcher) { myMainWindow.ImageFloppyActive.IsEnabled = switcher; }
            if (myMainWindow.ImageSdCardActive.IsEnabled != switcher) { myMainWindow.ImageSdCardActive.IsEnabled = switcher; }
            if (myMainWindow.ImageApply.IsEnabled != switcher) { myMainWindow.ImageApply.IsEnabled = switcher; }
            if (myMainWindow.TextBoxSuche.IsEnabled != switcher) { myMainWindow.TextBoxSuche.IsEnabled = switcher; }
            if (myMainWindow.ComboBoxApply.IsEnabled != switcher) { myMainWindow.ComboBoxApply.IsEnabled = switcher; }
            if (switcher == true)
            {
                myMainWindow.ChangeButtonStatus();
            }
        }
    }
}
