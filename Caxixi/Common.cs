using System;
using System.Windows.Forms;
using System.Reflection;

using Caxixi.Motion;

namespace Caxixi
{
    #region Helper classes
    /// <summary>
    /// Attribute that attaches a display string to an enum member.
    /// </summary>
    public class Description : System.Attribute
    {
        public string Text;

        public Description(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets the String from the Attribute using info from the Enum.
        /// </summary>
        /// <param name="en">The enum the attribute is attached to.</param>
        /// <returns></returns>
        public static string GetValue(System.Enum en)
        {
            Type type = en.GetType();
            MemberInfo[] membInfo = type.GetMember(en.ToString());
            if (membInfo != null && membInfo.Length > 0)
            {
                object[] attributes = membInfo[0].GetCustomAttributes(
                    typeof(Description), false);

                if (attributes != null && attributes.Length > 0)
                    return ((Description)attributes[0]).Text;
            }

            return en.ToString();
        }
    }

    /// <summary>
    /// Attribute that attaches an image file name to an enum member; lookup mirrors Description.
    /// </summary>
    public class ImageFile : System.Attribute
    {
        public string Text;

        public ImageFile(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets the String from the Attribute using info from the Enum.
        /// </summary>
        /// <param name="en">The enum the attribute is attached to.</param>
        /// <returns></returns>
        public static string GetValue(System.Enum en)
        {
            Type type = en.GetType();
            MemberInfo[] membInfo = type.GetMember(en.ToString());
            if (membInfo != null && membInfo.Length > 0)
            {
                object[] attributes = membInfo[0].GetCustomAttributes(
                    typeof(ImageFile), false);

                if (attributes != null && attributes.Length > 0)
                    return ((ImageFile)attributes[0]).Text;
            }

            return en.ToString();
        }
    }

   #endregion
}
