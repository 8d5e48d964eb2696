/*
 * Supplies the property grid with fixed choice lists for the N5103 link, hardware, C&M and BER
 * settings. Each class derives from EnumTypeConverter and pairs a static array of display labels
 * from GetEnumItems with an array of typed values from GetStandardValues. The two arrays are built
 * in the same order, so a label and its value share a position. A few classes also override the
 * protected hooks that translate between that position and the integer value of the enum. Those
 * hooks are there because, for those enums, position and integer value are not assumed to be
 * equal.
 */
using System;
using System.ComponentModel;
using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.Hardware;
using Agilent.BasebandStudio.N5103.Link;
using Agilent.BasebandStudio.N5103.CAndM;
using Agilent.BasebandStudio.N5103.BER;

namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// Offers the six link setup states and maps between their list positions and LinkSetupState
    /// integers in both directions.
    /// </summary>
    public class LinkSetupStateConverter : EnumTypeConverter
    {
        /// <summary>
        /// Returns the shared static label array itself, not a copy, so callers that write into it
        /// change the labels for every instance.
        /// </summary>
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // This order must match m_list and both conversion hooks below: Reset is 0 and
            // ActiveMode is 5. Reordering any one of the four breaks the pairing between label and
            // state.
            LinkSetupState[] ret = { LinkSetupState.Reset, LinkSetupState.L1Sync, LinkSetupState.ProtocolSetup, LinkSetupState.L2Setup, LinkSetupState.PassiveMode, LinkSetupState.ActiveMode };

            return new StandardValuesCollection(ret);
        }

        /// <summary>
        /// Six labels, indexed 0 to 5. Each one describes the LinkSetupState at the same position
        /// in GetStandardValues.
        /// </summary>
        private static string[] m_list = { "Reset State", "L1 Synchronization", "Protocol Setup", "L2 Setup", "Passive Mode", "Active Mode" };

        /// <summary>
        /// Turns a list position into the enum's integer by naming each case explicitly, so the
        /// code does not depend on the numeric values LinkSetupState declares. For example, index 3
        /// returns (int)LinkSetupState.L2Setup.
        /// </summary>
        protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
        {
            switch (index)
            {
                case 0:
                    return (int)LinkSetupState.Reset;
                case 1:
                    return (int)LinkSetupState.L1Sync;
                case 2:
                    return (int)LinkSetupState.ProtocolSetup;
                case 3:
                    return (int)LinkSetupState.L2Setup;
                case 4:
                    return (int)LinkSetupState.PassiveMode;
                case 5:
                    return (int)LinkSetupState.ActiveMode;
                // Any position outside 0 to 5, including a negative one, ends here with an
                // exception that carries the bad index.
                default:
                    throw new ApplicationException("Unknown link state: " + index);
            }
        }

        /// <summary>
        /// Inverse of the method above, checked in list order: the PassiveMode integer gives 4. The
        /// tests do not cover every value, and any integer that matches none of the first five
        /// states falls through to 5.
        /// </summary>
        protected override int ConvertInternalEnumValueToPropertyEnumIndex(int value)
        {
            if (value == (int)LinkSetupState.Reset)
            {
                return 0;
            }
            if (value == (int)LinkSetupState.L1Sync)
            {
                return 1;
            }
            if (value == (int)LinkSetupState.ProtocolSetup)
            {
                return 2;
            }
            if (value == (int)LinkSetupState.L2Setup)
            {
                return 3;
            }
            if (value == (int)LinkSetupState.PassiveMode)
            {
                return 4;
            }
            else
            {
                return 5;
            }
        }
    }

    /// <summary>
    /// Chooses between the two SFP modules. Sfp1 is at position 0 and Sfp2 at position 1, matching
    /// the label order.
    /// </summary>
    public class SfpModuleOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            SfpModuleOption[] ret = { SfpModuleOption.Sfp1, SfpModuleOption.Sfp2 };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "SFP #1", "SFP #2" };
    }

    /// <summary>
    /// Maps a bool property to Disabled and Enabled. False comes first so that position 0 is
    /// Disabled and position 1 is Enabled.
    /// </summary>
    public class EnableOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A fresh array is built on every call. The bool values in it line up with m_list by
            // position.
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Disabled", "Enabled" };
    }

    /// <summary>
    /// Lists the two RateOption values, Full first, in the same order as their labels.
    /// </summary>
    public class RateOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            RateOption[] ret = { RateOption.Full, RateOption.Reduced };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Full", "Reduced" };
    }

    /// <summary>
    /// Shows a bool connection flag. False is paired with Disconnected and true with Connected, by
    /// array position.
    /// </summary>
    public class SfpConnectedConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Disconnected", "Connected" };
    }

    /// <summary>
    /// Offers the two bit rates for serdes 1. It overrides both conversion hooks so that the list
    /// position and the PmcBitRate integer are translated explicitly.
    /// </summary>
    public class Serdes1LineBitRateOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            PmcBitRate[] ret = { PmcBitRate.Mbps1228_8, PmcBitRate.Mbps2457_6 };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "1228.8 Mbit/s", "2457.6 Mbit/s" };

        /// <summary>
        /// Index 0 gives the Mbps1228_8 integer and index 1 gives Mbps2457_6. Any other index
        /// throws.
        /// </summary>
        protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
        {
            switch (index)
            {
                case 0:
                    return (int)PmcBitRate.Mbps1228_8;
                case 1:
                    return (int)PmcBitRate.Mbps2457_6;
                default:
                    throw new ApplicationException("Invalid serdes1 bit rate selection: " + index);
            }
        }

        /// <summary>
        /// Unlike the link-state converter, this direction rejects unknown values instead of
        /// defaulting. Only the two listed PmcBitRate integers are accepted.
        /// </summary>
        protected override int ConvertInternalEnumValueToPropertyEnumIndex(int value)
        {
            if (value == (int)PmcBitRate.Mbps1228_8)
            {
                return 0;
            }
            else if (value == (int)PmcBitRate.Mbps2457_6)
            {
                return 1;
            }
            else
            {
                // Reached for any integer other than the two rates, for example a PmcBitRate
                // member that is not listed here.
                throw new ApplicationException("Invalid serdes1 bit rate enum: " + value);
            }
        }
    }

    /// <summary>
    /// Offers the two TlkBitRate choices for serdes 2. It does not override the index hooks, so the
    /// base class handles the mapping unchanged.
    /// </summary>
    public class Serdes2LineBitRateTypeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            TlkBitRate[] ret = { TlkBitRate.Mbps614_4, TlkBitRate.Mbps1228_8 };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "614.4 Mbit/s", "1228.8 Mbit/s" };
    }

    /// <summary>
    /// false (signal present) comes before true (loss of signal) in both the values and the
    /// labels.
    /// </summary>
    public class SfpRXLosBitConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        /// <summary>
        /// Index 0 is shown for false and index 1 for true, matching the value array above.
        /// </summary>
        private static string[] m_list = { "RX Signal Connected", "RX Signal Lost" };
    }

    /// <summary>
    /// Shows the Loopback enum as Off and On, with Off at position 0.
    /// </summary>
    public class LoopbackModeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            Loopback[] ret = { Loopback.Off, Loopback.On };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Off", "On" };
    }

    /// <summary>
    /// Lists four PreEmphasis settings. The values and the four labels must stay in the same order.
    /// </summary>
    public class PreEmphasisLevelConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            PreEmphasis[] ret = { PreEmphasis.XAUI46, PreEmphasis.XAUI56, PreEmphasis.XAUI66, PreEmphasis.XAUI76 };

            return new StandardValuesCollection(ret);
        }

        /// <summary>
        /// Label n describes the PreEmphasis value at position n of the array in GetStandardValues.
        /// </summary>
        private static string[] m_list = { "XAUI with 1/0.46", "XAUI with 1/0.56", "XAUI with 1/0.66", "XAUI with 1/0.76" };
    }

    /// <summary>
    /// Three Equalization levels, from None to High, in the same order as their labels.
    /// </summary>
    public class EqualizationLevelConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            Equalization[] ret = { Equalization.None, Equalization.Low, Equalization.High };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "None", "Low", "High" };
    }

    /// <summary>
    /// Three HighCurrent levels. Minimum, Intermediate and Maximum line up with the three swing
    /// labels by position.
    /// </summary>
    public class HighCurrentLevelConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            HighCurrent[] ret = { HighCurrent.Minimum, HighCurrent.Intermediate, HighCurrent.Maximum };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Minimum Swing", "Intermediate Swing", "Maximum swing XAUI Compatible" };
    }

    /// <summary>
    /// Shows a bool fault flag. False displays as Normal and true as Fault.
    /// </summary>
    public class FaultBitConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Normal", "Fault" };
    }

    /// <summary>
    /// The values are listed as External then Internal, and the labels follow the same order. Any
    /// change has to be made in both arrays together.
    /// </summary>
    public class InternalExternalTypeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            InternalExternalType[] ret = { InternalExternalType.External, InternalExternalType.Internal };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "External", "Internal" };
    }

    /// <summary>
    /// Twelve reference frequency choices, one label for each ReferenceFrequencyOption value.
    /// </summary>
    public class ReferenceFrequencyOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Positions run from 0 to 11. The value at each position must describe the same
            // frequency as the label at that position in m_list.
            ReferenceFrequencyOption[] ret = { ReferenceFrequencyOption.Freq1_0000Mhz, ReferenceFrequencyOption.Freq1_2288Mhz, ReferenceFrequencyOption.Freq2_0000Mhz,
                                               ReferenceFrequencyOption.Freq3_8400Mhz, ReferenceFrequencyOption.Freq5_0000Mhz, ReferenceFrequencyOption.Freq10_0000Mhz,
                                               ReferenceFrequencyOption.Freq13_0000Mhz, ReferenceFrequencyOption.Freq19_200000Mhz, ReferenceFrequencyOption.Freq19_6608Mhz,
                                               ReferenceFrequencyOption.Freq30_7200Mhz, ReferenceFrequencyOption.Freq38_4000Mhz, ReferenceFrequencyOption.Freq40_0000Mhz};

            return new StandardValuesCollection(ret);
        }

        /// <summary>
        /// Twelve labels. Adding or removing a frequency requires the same change in the value
        /// array above.
        /// </summary>
        private static string[] m_list = { "1.0000 MHz", "1.2288 MHz", "2.0000 MHz", "3.8400 MHz", "5.0000 MHz", "10.0000 MHz", "13.0000 MHz", "19.20000 MHz", "19.6608 MHz",
                                            "30.7200 MHz", "38.4000 MHz", "40.0000 MHz"};
    }

    /// <summary>
    /// Shows a bool lock status. False displays as Unlocked and true as Locked.
    /// </summary>
    public class LockOptionConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Unlocked", "Locked" };
    }

    /// <summary>
    /// Two BitRateAdjustment modes, Auto first, paired with their labels by position.
    /// </summary>
    public class BitRateAdjustmentConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            BitRateAdjustment[] ret = { BitRateAdjustment.Auto, BitRateAdjustment.Manual };

            return new StandardValuesCollection(ret);
        }
        private static string[] m_list = { "Auto", "Manual" };
    }

    /// <summary>
    /// Chooses the C&amp;M channel type. Hdlc is at position 0 and Ethernet at position 1.
    /// </summary>
    public class ChannelTypeConverter : EnumTypeConverter
    {

        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            CAndMChannel[] ret = { CAndMChannel.Hdlc, CAndMChannel.Ethernet };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "HDLC", "Ethernet" };
    }


    /// <summary>
    /// Two DPDCH data types. Only the index-to-value hook is overridden here, so the reverse
    /// direction is left to the base class.
    /// </summary>
    public class DPDCHDataTypeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            DPDCHDataType[] ret = {DPDCHDataType.Pn9, DPDCHDataType.Rmc122Kbps };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "PN9", "RMC 12.2kbps" };

        /// <summary>
        /// Index 0 gives the Pn9 integer and index 1 gives Rmc122Kbps. Any other position throws
        /// with the index in the message.
        /// </summary>
        protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
        {
            switch (index)
            {
                case 0:
                    return (int)DPDCHDataType.Pn9;
                case 1:
                    return (int)DPDCHDataType.Rmc122Kbps;
                default:
                    throw new ApplicationException("Invalid DPDCH Data Type selection: " + index);
            }
        }
    }

    /// <summary>
    /// Eleven trigger sources. The downlink entries come before the uplink entries, and the labels
    /// are built from the s1 to s11 fields below.
    /// </summary>
    public class TriggerSourceTypeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // The order here must match s1 to s11 as placed in m_list. Position 4, for example, is
            // DlBasicFrame and displays s5.
            TriggerSource[] ret = { TriggerSource.ExtTrig1, TriggerSource.ExtTrig2, TriggerSource.RfPulse, TriggerSource.TxSyncStrobe, TriggerSource.DlBasicFrame,
                                    TriggerSource.DlHyperFrame, TriggerSource.DlNodeBFrame, TriggerSource.RxSyncStrobe, TriggerSource.UlBasicFrame, TriggerSource.UlHyperFrame,
                                    TriggerSource.UlNodeBFrame};
            return new StandardValuesCollection(ret);
        }

        /// <summary>
        /// These fields are declared before m_list on purpose. Static field initializers run in
        /// textual order, so if m_list were moved above them it would be filled with nulls.
        /// </summary>
        private static string s1 = "External Trigger 1";
        private static string s2 = "External Trigger 2";
        private static string s3 = "RF Pulse Detector";
        private static string s4 = "TX Sync, Sync character strobe at 8B10B input";
        private static string s5 = "DL Basic Frame, 260.4ns";
        private static string s6 = "DL Hyper Frame, 66.7us";
        private static string s7 = "DL Node B Frame, 10.0ms";
        private static string s8 = "RX Sync, Sync character strobe at 10B8B output";
        private static string s9 = "UL Basic Frame, 260.4ns";
        private static string s10 = "UL Hyper Frame, 66.7us";
        private static string s11 = "UL Node B Frame, 10.0ms";

        /// <summary>
        /// Assembles the eleven labels in the same order as the TriggerSource array. The strings
        /// are copied from the fields once, during static initialization.
        /// </summary>
        private static string[] m_list = { s1, s2, s3, s4, s5, s6, s7, s8, s9, s10, s11 };
    }

    /// <summary>
    /// Chooses the uplink C&amp;M trigger mode. It overrides only the index-to-value direction.
    /// </summary>
    public class CmTriggerTypeConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            CmUplinkTriggerModeOption[] ret = { CmUplinkTriggerModeOption.Immediate, CmUplinkTriggerModeOption.PatternBased};

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "Immediate", "Pattern Based"  };

        /// <summary>
        /// Index 0 gives the Immediate integer and index 1 gives PatternBased. Any other index
        /// raises an exception.
        /// </summary>
        protected override int ConvertPropertyEnumIndexToInternalEnumValue(int index)
        {
            switch(index)
            {
                case 0:
                    return (int)CmUplinkTriggerModeOption.Immediate;
                case 1:
                    return (int)CmUplinkTriggerModeOption.PatternBased;
                default:
                    throw new ApplicationException("Invalid C&M trigger mode selection: " + index);
            }
        }
    }

    /// <summary>
    /// Shows a bool option. False displays as None and true as Capture C&amp;M.
    /// </summary>
    public class CmTxRespConverter : EnumTypeConverter
    {
        public override string[] GetEnumItems()
        {
            return m_list;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            // False must stay first so that it pairs with the None label at position 0.
            bool[] ret = { false, true };

            return new StandardValuesCollection(ret);
        }

        private static string[] m_list = { "None", "Capture C&M" };
    }
}
