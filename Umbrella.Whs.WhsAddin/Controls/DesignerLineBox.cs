using System.Windows.Forms;
using Microsoft.HomeServer.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;

namespace Umbrella.Whs.WhsAddin.Controls
{
    /// <summary>
    /// Exposes the header's text, font and color as browsable properties for the forms designer.
    /// </summary>
    public class DesignerLineBox : LineBox
    {
        /// <summary>
        /// Gets the Title of the LineBox
        /// </summary>
        [Browsable(true)]
        public string Title
        {
            get
            {
                // No backing field: values live on Header, so direct Header changes show here too.
                return Header.Text;
			}
            set
            {
                Header.Text = value;
            }
        }

        /// <summary>
        /// Gets the Title Font of the LineBox
        /// </summary>
        [Browsable(true)]
        public Font TitleFont
        {
            get
            {
                return Header.Font;
            }
            set
            {
                Header.Font = value;
            }
        }

		/// <summary>
		/// Gets the Title Color of the LineBox
		/// </summary>
		[Browsable(true)]
        public Color TitleColor
        {
            get
            {
                return Header.ForeColor;
            }
            set
            {
                Header.ForeColor = value;
            }
        }

		#region [Hide] Properties
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new int LineMargin
		{
			get
			{
				return LineHoriz;
			}
			set
			{
				LineHoriz = value;
			}
		}
		#endregion

	}
}
