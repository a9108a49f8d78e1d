/*
 * A plain data holder with public fields for one scene: caption, header and text fonts, colours,
 * back and home link names, a timeout, page size, offsets, gaps and borders, a background image, a
 * list of entries, update timing, expression strings for enter, exit and while, and nine macro
 * slots.
 */
using System;
using System.Collections;
using System.Drawing;

namespace WELDEREN
{
    public class NewSceneStruct
    {
        public string Name;
        public string CaptionText;
        public string CaptionFontName;
        public FontStyle CaptionFontStyle;
        public float CaptionFontSize;
        public Color CaptionFontColor;

        public string HeaderFontName;
        public FontStyle HeaderFontStyle;
        public float HeaderFontSize;
        public Color HeaderFontColor;
        public string TextFontName;
        public FontStyle TextFontStyle;
        public float TextFontSize;
        public Color TextFontColor;
        public Color ForeColor;
        public Color BackColor;
        public string LinkBack;
        public string LinkHome;
        public int PageTimeout;
        public int MaxSizeX;
        public int MaxSizeY;
        public string Template;
        public int PageWidth;
        public int PageHeight;
        public int PageOffsetX;
        public int PageOffsetY;
        public int GapX;
        public int GapY;
        public int BorderX;
        public int BorderY;
        public int Frame;
        public string BackgroundImage;
        /// <summary>
        /// Entries is an untyped ArrayList, so the code that reads it must cast each element.
        /// </summary>
        public ArrayList Entries;
        public int UpdateIntervall;
        public DateTime NextUpdate;
        public string CalcEnter;
        public string CalcExit;
        public string CalcWhile;
        public string Macro1;
        public string Macro2;
        public string Macro3;
        public string Macro4;
        public string Macro5;
        public string Macro6;
        public string Macro7;
        public string Macro8;
        public string Macro9;
        public string ButtonImage;
    }
}
