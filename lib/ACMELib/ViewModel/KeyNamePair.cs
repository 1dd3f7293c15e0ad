/*
 * A key, name and display text with a selection flag, observable through the PropertyChanged
 * weaver; MainViewModel keeps a collection of these as its supported languages.
 */
using PropertyChanged;

namespace ACME.ViewModel
{
    [AddINotifyPropertyChangedInterface]
    public class KeyNamePair
    {
        public KeyNamePair()
        {
        }

        public KeyNamePair(string key, string name, string displayText, bool isSelected)
        {
            Key = key;
            Name = name;
            DisplayText = displayText;
            IsSelected = isSelected;
        }

        public string Key { get; set; }

        public string Name { get; set; }

        public string DisplayText { get; set; }

        public bool IsSelected { get; set; }
    }
}
