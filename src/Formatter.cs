/*
 * Applies one consistent look to Xamarin.Forms controls: a per-platform font family, optional
 * bold, a named font size, and for some controls fixed colours and sizes. Each method takes the
 * control and changes it in place. The size is chosen from a type string that must match
 * "Default", "Large", "Medium", "Micro" or "Small" exactly, and any other value falls back to the
 * Default size. The methods are static and keep no state between calls.
 */
using Xamarin.Forms;

namespace App1
{
    public class Formatter
    {
        /// <summary>
        /// Sets font family, optional bold and named size on a Label; colours and sizes are left as
        /// they are.
        /// </summary>
        public static void LabelFormater(Label lblToFormat, bool bold, string type)
        {
            // OnPlatform picks its first value on iOS, its second on Android and its third on
            // Windows Phone.
            lblToFormat.FontFamily = Device.OnPlatform("San Francisco", "sans-serif", "Comic Sans MS");

            // Bold is only ever set, never cleared: passing false leaves any FontAttributes
            // already on the label unchanged.
            if (bold == true)
            {
                lblToFormat.FontAttributes = FontAttributes.Bold;
            }

            // Case-sensitive match; "large" or a null string takes the default branch and gets the
            // Default size.
            switch (type)
            {
                case "Default":
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                    break;
                case "Large":
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                    break;
                case "Medium":
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                    break;
                case "Micro":
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                    break;
                case "Small":
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    break;
                default:
                    lblToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                    break;
            }
        }
        /// <summary>
        /// Same font and size steps as for labels, sized for Editor, then a fixed background colour
        /// is applied.
        /// </summary>
        public static void EditorFormater(Editor edToFormat, bool bold, string type)
        {
            edToFormat.FontFamily = Device.OnPlatform("San Francisco", "sans-serif", "Comic Sans MS");
            if (bold == true)
            {
                edToFormat.FontAttributes = FontAttributes.Bold;
            }

            // As with labels, an unknown or null type gives the Default size for Editor.
            switch (type)
            {
                case "Default":
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Editor));
                    break;
                case "Large":
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Editor));
                    break;
                case "Medium":
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Editor));
                    break;
                case "Micro":
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Editor));
                    break;
                case "Small":
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Editor));
                    break;
                default:
                    edToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Editor));
                    break;
            }

            // The colour is a fixed hex literal here, unlike EntryFormater, which reads its colour
            // from Constants.
            edToFormat.BackgroundColor = Color.FromHex("FDEBE2");
        }
        /// <summary>
        /// Same font and size steps, sized for Entry; the background colour comes from
        /// Constants.SecondStory.
        /// </summary>
        public static void EntryFormater(Entry entryToFormat, bool bold, string type)
        {
            entryToFormat.FontFamily = Device.OnPlatform("San Francisco", "sans-serif", "Comic Sans MS");
            if (bold == true)
            {
                entryToFormat.FontAttributes = FontAttributes.Bold;
            }

            switch (type)
            {
                case "Default":
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Entry));
                    break;
                case "Large":
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Entry));
                    break;
                case "Medium":
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
                    break;
                case "Micro":
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Entry));
                    break;
                case "Small":
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry));
                    break;
                default:
                    entryToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Entry));
                    break;
            }

            entryToFormat.BackgroundColor = Color.FromHex(Constants.SecondStory);
        }
        public static void SeparatorFormater(BoxView separatorToFormat)
        {
            separatorToFormat.Color = Color.FromHex("6F0000");
            separatorToFormat.WidthRequest = 100;
            separatorToFormat.HeightRequest = 1;
        }
        /// <summary>
        /// Besides font and size, fixes the button to a white background, black text and a width
        /// request of 200, overwriting any earlier values.
        /// </summary>
        public static void ButtonFormater(Button btToFormat, bool bold, string type)
        {
            btToFormat.FontFamily = Device.OnPlatform("San Francisco", "sans-serif", "Comic Sans MS");
            if (bold == true)
            {
                btToFormat.FontAttributes = FontAttributes.Bold;
            }
            btToFormat.BackgroundColor = Color.White;
            btToFormat.TextColor = Color.Black;
            btToFormat.WidthRequest = 200;

            switch (type)
            {
                case "Default":
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button));
                    break;
                case "Large":
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
                    break;
                case "Medium":
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
                    break;
                case "Micro":
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Button));
                    break;
                case "Small":
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button));
                    break;
                default:
                    btToFormat.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button));
                    break;
            }
        }
    }
}
