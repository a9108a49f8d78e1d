/*
 * Declares a snapshot of player state, the numbered request codes for the player, and a command
 * record that carries a name with a numeric and a text parameter.
 */
namespace WELDEREN
{
    public struct WinAMP_Data
    {
        public string CurrentTitle;
        public int CurrentTimeInMs;
        public int CurrentTimeInSeconds;
        public string CurrentTimeAsString;
        public int SongTimeInSeconds;
        public string SongTimeAsString;
        /// <summary>
        /// IsPlaying, Shuffle_Status and Repeat_Status are ints rather than bools, so they can hold
        /// more than two states.
        /// </summary>
        public int IsPlaying;
        public int Shuffle_Status;
        public int Repeat_Status;
        public int CurrentVolume;
        public int CurrentPlayListPosition;
    }

    internal enum WinAMP_Requests
    { 
        /// <summary>
        /// Codes 0 to 18 and the GT3 codes 100 to 115 are separated by an unused gap, so a value's
        /// range shows which group it belongs to.
        /// </summary>
        NONE            = 0,
        PLAY            = 1, 
        PAUSE           = 2, 
        PREV            = 3, 
        NEXT            = 4,
        VOLUMEUP        = 5, 
        VOLUMEDOWN      = 6, 
        FADEOUTANDSTOP  = 7, 
        SETVOLUME       = 8, 
        STOP            = 9,
        GETCURRENTTITLE = 10,
        GETOUTPUTTIME   = 11,
        GETOUTPUTTIME1  = 12,
        ISPLAYING       = 13,
        SHUFFLE_STATUS  = 14,
        REPEAT_STATUS   = 15,
        GETVOLUME       = 16,
        GETPLAYLISTPOS  = 17,
        SETPLAYLISTPOS  = 18,

        GT3_PLAY        = 100,
        GT3_NEXT        = 101,
        GT3_PREV        = 102,
        GT3_STOP        = 103,
        GT3_PAUSE       = 104,
        GT3_SKIPNEXT    = 105,
        GT3_SKIPPREV    = 106,
        GT3_VOLUMEUP    = 107,
        GT3_VOLUMEDOWN  = 108,
        GT3_SETVOLUME   = 109,
        GT3_TOGGLESHUFFLE  = 110,
        GT3_TOGGLEREPEAT   =111,
        GT3_TOGGLEREPEATALL =112,
        GT3_SETBALANCE     =113,
        GT3_PLAYFILE       =114,
        GT3_CLEARPLAYLIST  =115
    };

    struct WinAMP_Commands
    {
        public string Command;
        public double Parameter;
        public string StrParameter;
    }

}
