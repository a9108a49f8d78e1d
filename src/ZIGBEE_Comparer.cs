/*
 * Supplies sort orders for ZIGBEE units and lights as IComparer implementations, so a list of
 * either can be sorted with List.Sort. Units are ordered by UID alone, lights by SN alone, or by
 * one field with ties broken by a second field. None of the comparers holds state, so one instance
 * can be reused across sorts.
 */
using System;
using System.Collections.Generic;



namespace WELDEREN
{
    /// <summary>
    /// UID comparer for generic ZIGBEE units
    /// </summary>
    public class ZIGBEE_Comparer : IComparer<ZIGBEE_Commands>
    {
        public int Compare(ZIGBEE_Commands a, ZIGBEE_Commands b)
        {
            // The sign of UID's own CompareTo is passed straight through: negative puts a first,
            // zero means equal, positive puts b first.
            return a.UID.CompareTo(b.UID);
        }
    }




    /// <summary>
    /// SN comparer for ZIGBEE lights
    /// </summary>
    public class ZIGBEE_Lights_Comparer : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Lights with equal SN compare as equal, and since List.Sort is unstable their final
            // order is not fixed.
            return a.SN.CompareTo(b.SN);
        }
    }


    /// <summary>
    /// Sort by name
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Name : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Equal names fall back to SN, so "Lamp" with SN 5 and "Lamp" with SN 3 sort as SN 3
            // first.
            if (a.Name == b.Name)
            {
                return a.SN.CompareTo(b.SN);
            }

            return a.Name.CompareTo(b.Name);
        }
    }


    /// <summary>
    /// Sort by group 1
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Group1 : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // A shared Group1 falls back to Name only, with no further step to SN.
            if (a.Group1 == b.Group1)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.Group1.CompareTo(b.Group1);
        }
    }

    /// <summary>
    /// Sort by group 2
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Group2 : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Same tie-break as Group1: equal Group2 values sort by Name.
            if (a.Group2 == b.Group2)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.Group2.CompareTo(b.Group2);
        }
    }



    /// <summary>
    /// Sort by group 3
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Group3 : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Equal Group3 values sort by Name.
            if (a.Group3 == b.Group3)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.Group3.CompareTo(b.Group3);
        }
    }

    /// <summary>
    /// Sort by gps
    /// </summary>
    public class ZIGBEE_Lights_Comparer_GPS : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Lights at the same GPSPosition are ordered by Name.
            if (a.GPSPosition == b.GPSPosition)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.GPSPosition.CompareTo(b.GPSPosition);
        }
    }

    /// <summary>
    /// Sort by Alarm code
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Alarms : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Lights with the same alarm code are ordered by Name.
            if (a.Alarms == b.Alarms)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.Alarms.CompareTo(b.Alarms);
        }
    }

    /// <summary>
    /// Sort by version
    /// </summary>
    public class ZIGBEE_Lights_Comparer_Version : IComparer<ZIGBEE_Lights>
    {
        public int Compare(ZIGBEE_Lights a, ZIGBEE_Lights b)
        {
            // Equal versions fall back to Name order.
            if (a.Version == b.Version)
            {
                return a.Name.CompareTo(b.Name);
            }

            return a.Version.CompareTo(b.Version);
        }
    }
}
