/*
 * Holds the label, icon and colors that a menu button binds to. Each setter notifies through the
 * MvvmHelpers BaseViewModel, so bound controls refresh. Every setter stores the value and raises
 * the notification with the property's literal name, even when the value has not changed. The
 * constructor only sets the text color to white; label, icon, background and border keep their
 * defaults until assigned.
 */
using System;
using MvvmHelpers;
using Xamarin.Forms;

namespace classroom
{
    public class MenuButtonViewModel : BaseViewModel
    {
        #region private field
        private string _iconSource;
        private string _labelText;
        private Color _backgroundColor;
        private Color _textColor;
        private Color _borderColor;
        #endregion
        #region Object Properties
        public string LabelText
        {
            get
            {
                return _labelText;
            }
            set
            {
                _labelText = value;
                // The literal must match the property name exactly, or bindings will miss the
                // change.
                OnPropertyChanged("LabelText");
            }
        }

        public string IconSource
        {
            get
            {
                return _iconSource;
            }
            set
            {
                _iconSource = value;
                OnPropertyChanged("IconSource");
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                OnPropertyChanged("BackgroundColor");
            }
        }

        public Color TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; OnPropertyChanged("BorderColor"); }
        }
        #endregion

        public MenuButtonViewModel()
        {
            // White is the only default set here; every other property starts at its type's
            // default value.
            TextColor = Color.White;
        }

       
    }
}
