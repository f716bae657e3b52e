
/*
 * Describes one keyboard key: its id, the label shown on it, and the text it enters, which stays
 * null for keys that are not value keys.
 */
namespace Velteto.CmcSwift.Presentation.Controls
{
    public class KeyboardKey
    {
        public KeyboardKey(int id, string displayName = "", bool isValueKey = true)
        {
            Id = id;
            var defaultDisplayValue = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", id);
            DisplayName = !string.IsNullOrEmpty(displayName) ? displayName : defaultDisplayValue;

            // Value keys enter their non-empty name, else the id as text: id 7 gives "7".
            if (isValueKey && !string.IsNullOrEmpty(displayName))
            {
                Value = displayName;
                return;
            }

            if (isValueKey)
            {
                Value = defaultDisplayValue;
            }
        }

        public int Id { get; }

        public string Value { get; }

        public string DisplayName { get; }
    }
}
