/*
 * Shows a dialog that lists each available language as a check box in a menu, keeps at most one
 * box checked and stops the user from clearing the checked one. On OK it reports the checked box's
 * text to observers as the selected language, then closes. The two check handlers share the
 * justChecked and uncheckedByCode flags to tell changes made by code from user clicks. F1 asks
 * observers to show help.
 */
using MbusOpcServerInterface.Wpf.Controls;
using Velnoza.Wpf.Localization;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MbusOpcServerInterface
{
    public partial class LanguageWindow : ObservableWindow
    {
        private bool justChecked = false;
        /// <summary>
        /// Set just before code unchecks a box, so language_Unchecked lets that change stand
        /// instead of re-checking it; the handler then clears it.
        /// </summary>
        private bool uncheckedByCode = false;

        private List<IObserver> observers = new List<IObserver>();

        /// <summary>
        /// Help topic id sent to observers when F1 is pressed.
        /// </summary>
        private String helpid = "HM_Welcome";

        public LanguageWindow()
        {
            InitializeComponent();
            // Must run after InitializeComponent, since it fills languageMenu.
            languageLoader();
        }

        private void languageLoader()
        {
            foreach (String language in ResourceLanguageHandler.AvailableLanguages.ToArray())
            {
                CheckBox cl = new CheckBox();
                cl.Checked += new RoutedEventHandler(language_Checked);
                cl.Unchecked += new RoutedEventHandler(language_Unchecked);
                cl.Content = language;
                if (language.Equals(ResourceLanguageHandler.getCurrentLanguage()))
                {
                    // This raises Checked before the box is added to the menu, so language_Checked
                    // finds no other box to clear.
                    cl.IsChecked = true;
                }
                this.languageMenu.Items.Add(cl);
            }
        }

        private void language_Unchecked(Object sender, RoutedEventArgs e)
        {
            // A user click on the checked box is undone by checking it again, which raises
            // Checked.
            if (!uncheckedByCode)
            {
                ((CheckBox)e.OriginalSource).IsChecked = true;
            }
            else
            {
                uncheckedByCode = false;
            }
        }

        private void language_Checked(Object sender, RoutedEventArgs e)
        {
            // Unchecks every other checked box, flagging each change as made by code first.
            for (int i = 0; i < languageMenu.Items.Count; i++)
            {
                if (((CheckBox)languageMenu.Items.GetItemAt(i)).IsChecked == true && ((CheckBox)languageMenu.Items.GetItemAt(i)) != ((CheckBox)e.OriginalSource))
                {
                    uncheckedByCode = true;
                    ((CheckBox)languageMenu.Items.GetItemAt(i)).IsChecked = false;
                }
            }
            if (!justChecked)
            {
                justChecked = true;
                ((CheckBox)e.OriginalSource).IsChecked = true;
            }
            else
            {
                justChecked = false;
            }
        }

        private void okButtonClicked(Object sender, EventArgs e)
        {
            CheckBox cb = new CheckBox();
            // Takes the first checked box; its Content is the language name from
            // AvailableLanguages.
            foreach (CheckBox checkBox in languageMenu.Items)
            {
                if (checkBox.IsChecked.Value == true)
                {
                    cb = checkBox;
                    break;
                }
            }
            String language = cb.Content.ToString();
            NotifyObservers(ApplicationModel.Actions.LANGUAGE_SELECTED, language);
            Close();
        }

        private void cancelButtonClicked(Object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                NotifyObservers(ApplicationModel.Actions.SHOW_HELP, helpid);
            }
        }
    }
}
