/*
 * Declares shared records: four name/value/text token shapes, the application configuration, named
 * constants with their type tag, definition and list entries, image items and the screen entry
 * kinds. All of them are structs, so assigning or passing one copies its fields, and changes made
 * to a copy do not reach the original. Config, ConstStruct, ConstTypes and NewEntryTypes sit in
 * the global namespace, outside WELDEREN.
 */
using System;
using System.Drawing;

namespace WELDEREN
{
    /// <summary>
    /// The four token structs share one layout but are distinct types, so a value of one cannot be
    /// assigned to another without copying field by field.
    /// </summary>
    public struct Tokens
    {
        public string Name;
        public double Value;
        public string Text;
    }

    public struct FileTokens
    {
        public string Name;
        public double Value;
        public string Text;
    }

    public struct EMAILTokens
    {
        public string Name;
        public double Value;
        public string Text;
    }

    public struct UserTokens
    {
        public string Name;
        public double Value;
        public string Text;
    }
}

/// <summary>
/// Fields that are never set keep their struct defaults: false for flags, 0 for numbers and for
/// colors stored as int, null for strings, and DateTime.MinValue for ScreenSaverTime.
/// </summary>
public struct Config
{
    public Boolean DoAudio;
    public Boolean DoMusic;
    public Boolean Debug;
    public string Language;
    public string StartScene;
    public string ActualScene;

    public int L;
    public int T;
    public int X;
    public int Y;
    public int OX;
    public int OY;

    public int ForeColor;
    public int BackColor;
    public int SelectorForeColor;
    public int SelectorBackColor;
    public int ClickForeColor;
    public int ClickBackColor;
    public int LightOnForeColor;
    public int LightOnBackColor;

    public int RELUX;
    public string RELUX_EXT1_IP_STRING;
    public long RELUX_EXT1_IP_ADR;
    public int RELUX_EXT1_Port;
    public int RELUX_EXT1_Unit;

    public Boolean Ubiq;

    public string FontCaptionName;
    public int FontCaptionSize;
    /// <summary>
    /// FontStyle is a flags enum, so a combined value such as Bold | Italic is valid here.
    /// </summary>
    public FontStyle FontCaptionStyle;
    public string FontMenuButtonName;
    public int FontMenuButtonSize;
    public FontStyle FontMenuButtonStyle;
    public string FontLocalName;
    public int FontLocalSize;
    public FontStyle FontLocalStyle;

    public string ScreenSaverOrigLine;
    public string ScreenSaverPath;
    public bool IsScreenSaver;
    public string ScreenSaverStyle;
    public int ScreenSaverStyleTimeout;
    public int ScreenSaverTimeout;
    public DateTime ScreenSaverTime;

    public Boolean DoExit;
    public string AssemblyName;
    public Boolean DoRepaint;
    public string ClickSound;
    public Boolean DoClick;

    public string SystemCommand;
    public Boolean HideMainScreen;
    public Boolean DoWindow;
    public Boolean NoTitles;

    public int ScreenX;
    public int ScreenY;
    public string ScreenOrigLine;
    public string ScreenBorderOrigLine;
    public int ScreenBorderX;
    public int ScreenBorderY;

    public Color DialogForeColor;
    public Color DialogBackColor;
    public string DialogFontName;
    public float DialogFontSize;
    public FontStyle DialogFontStyle;
    public string DialogHeaderFontName;
    public float DialogHeaderFontSize;
    public FontStyle DialogHeaderFontStyle;
    public string DialogButtonFontName;
    public float DialogButtonFontSize;
    public FontStyle DialogButtonFontStyle;

    public string ButtonImage;

    public int SceneProcessorTime;

}

public struct ConstStruct
{
    public string OrigLine;
    public string Name;
    /// <summary>
    /// ConstTypes starts at 1, so a default ConstStruct has Typ 0, which matches no named member.
    /// </summary>
    public ConstTypes Typ;
    public string StrValue;
    public double DblValue;
    public int IntValue;
    public Int64 IPAdr;
}
public enum ConstTypes
{
    /// <summary>
    /// The later members follow implicitly: CT_INT is 2, CT_DBL is 3 and CT_IPADR is 4.
    /// </summary>
    CT_STRING = 1,
    CT_INT,
    CT_DBL,
    CT_IPADR
}

namespace WELDEREN
{
    public struct DEFEntry
    {
        public string Name;
        public string TxtValue;
        public double DblValue;
        public bool ItsAValue;
    }

    public struct ListEntry
    {
        public string Name;
        public string DynamicName;
        public string SortName;
        public string Attribut;
        public string Groups;
        public string Command;
        public string ImgName;
        public double ParamA;
        public double ParamAOld;
        public double ParamB;
        public double ParamC;
        public double ParamD;
        public string ParamAText;
        public string TextA;
        public string TextB;
        public string TextC;
        public string TextD;
        /// <summary>
        /// Img holds a reference, so copies of an entry share one Image object, and disposing it
        /// through one copy affects every copy.
        /// </summary>
        public Image Img;
        public int Wertigkeit;
        public bool Favorit;
        public int Index;
    }

    public struct ImageItemStruct
    {
        public string File;
        public int Flag;
    }
}

public enum NewEntryTypes
{
    /// <summary>
    /// Only ET_UNDEF is numbered explicitly; the rest run from 1 to 12 in order, ending with
    /// ET_GRAPH, so inserting a member shifts all later values.
    /// </summary>
    ET_UNDEF = 0,
    ET_TEXT,
    ET_PUSHBUTTON,
    ET_PUSHBUTTON1,
    ET_RADIOBUTTON,
    ET_SLIDERBUTTON,
    ET_SLIDER1BUTTON,
    ET_UPDOWNBUTTON,
    ET_NOTE,
    ET_LIST,
    ET_INVISIBLE,
    ET_FRAME,
    ET_GRAPH
}
