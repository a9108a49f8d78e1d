/*
 * A plain data holder with public fields for one entry: name and connection strings, font and
 * colour settings, caption, header and image texts, expression strings for events and value
 * changes, size and position integers, and rights strings. ShallowCopy gives a second instance
 * with the same field values.
 */
using System.Drawing;

namespace WELDEREN
{
    public class NewEntryStruct
    {
        public int BorderX;
        public int BorderY;
        public string Name;
        public string OriginalName;
        public string OriginalConnect;
        public string Connect;
        public NewEntryTypes Typ;
        public string Position;
        public string TextFontName;
        public FontStyle TextFontStyle;
        public float TextFontSize;
        public Color TextFontColor;
        public string HeaderFontName;
        public FontStyle HeaderFontStyle;
        public float HeaderFontSize;
        public Color HeaderFontColor;
        public Color ForeColor;
        public Color BackColor;
        public string Caption;
        public string CaptionTop;
        public string Header;
        public string StaticHeader;
        public string Image;
        public string Alignment;
        public string SetValue;
        public string Graph;
        public string OnRightClick;
        public string Expression;
        public string OnStart;
        public int w;
        public int h;
        public int l;
        public int t;
        public int rw;
        public int rh;
        public int rl;
        public int rt;
        public bool processed;
        public string DigitFormat;
        public string Visible;
        public double ActualValue;
        public string ActualText;
        public string SelectedColorChange;
        public string BackColorChange;
        public string ForeColorChange;
        public string HeaderColorChange;
        public string ImageChange;
        public string IncDec;
        public string ImageUp;
        public string ImageDown;
        public string SetValueUp;
        public string SetValueDown;
        public string Selected;
        public string OnRepaintImage;
        public string OnRepaintCaption;
        public string OnRepaintVisible;
        public string ButtonImage;
        public int EntryIndex;
        public string RightsView;
        public string RightsClick;

        /// <summary>
        /// MemberwiseClone copies each field, so value-type fields such as the colours and font
        /// styles become independent, and because strings are immutable, assigning a string field
        /// on the copy changes only the copy.
        /// </summary>
        public NewEntryStruct ShallowCopy()
        {
            return (NewEntryStruct)this.MemberwiseClone();
        }
    }
}
