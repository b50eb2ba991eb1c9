/*
 * Holds two static lookup tables that map preset identifier strings to human-readable
 * descriptions, one table per preset family. The tables are filled by collection initializers when
 * the class is first used and are read by exact key; no lookup is done here, so callers do the
 * matching themselves. Both are plain public fields, so any code can read, add, remove or replace
 * entries, and such changes are seen by every user of the class.
 */
using System.Collections.Generic;

namespace ArmoniaProManager.Plugin.DSPInit.PresetDescription
{
    /// <summary>
    /// Holds only static data and has no instance state, yet it is not a static class, so it can
    /// still be instantiated. It shares its name with its enclosing namespace, so code outside that
    /// namespace may need to qualify it, for example PresetDescription.PresetDescription.Ipal.
    /// </summary>
    public class PresetDescription
    {
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparer, so a lookup must match the full
        /// identifier exactly: "IPAL1.7.2_171018_18Sd_218ID_v2" and
        /// "IPAL1.7.2_171018_18Sd_218ID_v3" are distinct entries with different descriptions. The
        /// indexer throws KeyNotFoundException for an unknown key, while TryGetValue returns false
        /// instead. The initializer calls Add for each pair, so a repeated key would throw during
        /// type initialization and leave the whole class unusable. Dictionary does not document its
        /// enumeration order, so it should not be relied on for display order.
        /// </summary>
        public static Dictionary<string, string> Ipal = new Dictionary<string, string>
        {
            {"IPAL1.7.2_171017_18Sd_218ID_noDPS_v2", "IpalMod default preset for EighteenSound Double 18\" - Manifolded Subwoofer System KIT (Pressure Sensor OFF). Rev2"},
            {"IPAL1.7.2_171018_18Sd_218ID_v2",       "IpalMod default preset for EighteenSound Double 18\" - Manifolded Subwoofer System KIT. Rev2"},
            {"IPAL1.7.2_171018_18Sd_218ID_v3",       "IpalMod default preset for EighteenSound Double 18\" - Manifolded Subwoofer System KIT. Rev3"},
            {"IPAL1.7.2_171018_18Sd_221ID_v3",       "IpalMod default preset for EighteenSound Double 21\" - Manifolded Subwoofer System KIT. Rev3"},
            {"IPAL1.7.2_171018_BeC_118in",           "IpalMod default preset for B&C Single 18\" Subwoofer System. Rev1"},
            {"IPAL1.7.2_171018_BeC_121in",           "IpalMod default preset for B&C Single 21\" Subwoofer System. Rev1"},
            {"IPAL1.7.2_171018_BeC_218in",           "IpalMod default preset for B&C Double 18\" Subwoofer System. Rev1"},
            {"IPAL1.7.2_190215_18Sd_21ID",           "IpalMod default preset for EighteenSound Single 21\" Subwoofer System. Rev 0"},
            {"IPAL1.8.6_220727_18Sd_1x18ID",         "IpalMod default preset for EighteenSound Single 18ID Subwoofer System"},
            {"IPAL1.8.6_220727_18Sd_1x18ID200",    "IpalMod default preset for EighteenSound Single 18ID200 Subwoofer System"},
            {"IPAL1.8.6_220727_18Sd_1x21ID",         "IpalMod default preset for EighteenSound Single 21ID Subwoofer System"},
            {"IPAL1.8.6_220727_18Sd_2x18ID",         "IpalMod default preset for EighteenSound Double 18ID - Manifolded Subwoofer System Kit (Rev3)"},
            {"IPAL1.8.6_220727_18Sd_2x18ID200",    "IpalMod default preset for EighteenSound Double 18ID200 Subwoofer System"},
            {"IPAL1.8.6_220727_18Sd_2x21ID",         "IpalMod default preset for EighteenSound Double 21ID - Manifolded Subwoofer System Kit (Rev3)"},
            {"IPAL1.8.6_220727_BeC_1x18IPAL",     "IpalMod default preset for B&C Single 18IPAL Subwoofer System"},
            {"IPAL1.8.6_220727_BeC_1x21IPAL",     "IpalMod default preset for B&C Single 21IPAL Subwoofer System"},
            {"IPAL1.8.6_220727_BeC_2x18IPAL",     "IpalMod default preset for B&C Double 18IPAL Subwoofer System"},
            {"IPAL1.8.6_220718_BeC_1xALT18136",   "IpalMod default preset for B&C Single ALT18136 Subwoofer System"},
            {"IPAL1.8.6_220718_BeC_2xALT18136",   "IpalMod default preset for B&C Double ALT18136 Subwoofer System"},
        };

        /// <summary>
        /// The same lookup rules as Ipal apply here. Entries fall into two groups: identifiers
        /// beginning with "MDrive" carry a short description ending in a revision marker such as
        /// "Rev1", while the last four identifiers name a cabinet and carry a long, multi-sentence
        /// description, so text length varies widely. The field is not readonly, so assigning a new
        /// dictionary replaces the table for every caller at once.
        /// </summary>
        public static Dictionary<string, string> MDrive = new Dictionary<string, string>
        {
            {"MDrive1.7.2_171023_MForce01_ME000587.00", "M-Drive default preset for M-Force01 + HDPE 30\" diaphragm (thickness= 3mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_171023_MForce01_ME000869.00", "M-Drive default preset for M-Force01 + HDPE 22\" diaphragm (thickness= 3mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_171023_MForce01_ME000891.00", "M-Drive default preset for M-Force01 + HDPE 30\" diaphragm (thickness= 4mm | Shape= REVERSED). Rev1"},
            {"MDrive1.7.2_171023_MForce01_ME000892.00", "M-Drive default preset for M-Force01 + HDPE 40\" diaphragm (thickness= 4mm | Shape= REVERSED). Rev1"},
            {"MDrive1.7.2_171023_MForce01_ME000906.00", "M-Drive default preset for M-Force01 + HDPE 30\" diaphragm (thickness= 4mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_171023_MForce02_ME000587.00", "M-Drive default preset for M-Force02 + HDPE 30\" diaphragm (thickness= 3mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_171023_MForce02_ME000869.00", "M-Drive default preset for M-Force02 + HDPE 22\" diaphragm (thickness= 3mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_171023_MForce02_ME000891.00", "M-Drive default preset for M-Force02 + HDPE 30\" diaphragm (thickness= 4mm | Shape= REVERSED). Rev1"},
            {"MDrive1.7.2_171023_MForce02_ME000892.00", "M-Drive default preset for M-Force02 + HDPE 40\" diaphragm (thickness= 4mm | Shape= REVERSED). Rev1"},
            {"MDrive1.7.2_171023_MForce02_ME000906.00", "M-Drive default preset for M-Force02 + HDPE 30\" diaphragm (thickness= 4mm | Shape= STRAIGHT). Rev1"},
            {"MDrive1.7.2_180803_MForce_301P01_PF000599", "M-Drive default preset for M-Force model 301P01 (PF000599). Rev0"},
            {"MDrive1.8.4_200908_MForce_301P02_PF000605", "M-Drive default preset for M-Force model 301P02 (PF000605). Rev0"},
            {"CINESUB_MDRIVE_301P02_03_L", "The CINESUB is a hybrid transmission line cabinet loaded with the M-Force 301P02 transducer for infra and subwoofer applications. The design has been optimized for producing low distortion and high SPL down to 16 Hz, making the CINESUB the perfect low-frequency system for cinema applications sound systems as well as for high-end home theater installations."},
            {"DVSUB_MDRIVE_301P02_01_L", "The DV SUB is a bandpass cabinet loaded with the M-Force 301P02 transducer for subwoofer applications. The design has been optimized for producing very high SPL down to 28 Hz in a very compact package, making the DV SUB the best possible upgrade for your existing subwoofer, virtually eliminating non-linear distortions."},
            {"EDMSUB_MDRIVE_301P02_02_L", "The EDM sub is a bandpass cabinet loaded with two M-Force 301P02 transducers for infra and subwoofer applications. The design has been optimized for producing ultra-high SPL down to 18 Hz, making the EDM SUB the perfect subwoofer and infra add-on to your install or touring sound reinforcement system."},
            {"MSUB_MDRIVE_301P02_01_L", "The M SUB is a hybrid transmission line cabinet loaded with the M-Force 301P02 transducer for infra and subwoofer applications. The design has been optimized for producing very high SPL down to 22 Hz."},
        };
    }
}
