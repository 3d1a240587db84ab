using System;
using System.ComponentModel;
using System.Windows.Media;

namespace TruCheckUSB
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Retrieves the description of an Enum value such that the value is set as an Attribute of the value of the Enum.
        /// </summary>
        /// <param name="en">An Enum whose attribute is to be retrieved.</param>
        /// <returns>The value of the attribute that describes the selected enum.</returns>
        public static string ToDescription(this Enum en)
        {
            // Only the first DescriptionAttribute found on the member is used, and inherited
            // attributes are not searched.
            Type type = en.GetType();
            var memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            // Falls back to the enum's own name when no description is set. A combined flags value
            // or an undefined number has no matching member, so its ToString text is returned.
            return en.ToString();
        }
    }

    /// <summary>
    /// Shared pen settings for the overlay shapes that SelectedAreaInfo draws into its grid bitmap.
    /// </summary>
    internal abstract class GridBase
    {
        public double StrokeThickness { get; set; }
        public Brush Stroke { get; set; }
    }

    internal class GridCircle : GridBase
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Brush Fill { get; set; }
    }

    internal class GridLine : GridBase
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
