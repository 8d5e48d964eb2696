/*
 * Reads identification and link-length bytes from up to two SFP modules through a hardware
 * controller, turns them into display strings, and serves those strings to a property grid panel
 * as read-only rows. The constructor builds one PropertySpec per field and slot, and
 * GetValueProcessing maps each spec back to its backing string field. UpdateSfpDetails is the only
 * code that changes those strings: for each slot it selects a byte address on the controller,
 * reads the data back, and formats the result. Until UpdateSfpDetails runs against real hardware,
 * every row shows "Not Available".
 */
using System;
using System.Windows.Forms;
using Agilent.BasebandStudio.PropertyGridLibrary;
using Agilent.BasebandStudio.N5103.Hardware;

namespace Agilent.BasebandStudio.N5103
{
    /// <summary>
    /// Every row here is a string, even numeric ones, so that a value and the "Not Available"
    /// placeholder can share one field and one spec type.
    /// </summary>
    public class SFPGrid : PropertyGridPanel
    {
        /// <summary>
        /// The panel title goes to the base constructor. Each spec is created, then added, then
        /// marked read-only. The last constructor argument of each PropertySpec is the backing
        /// field's value at construction time, which is always "Not Available" because the field
        /// initializers run before this body.
        /// </summary>
        public SFPGrid()
            : base("SFP Extended Information")
        {
            // Each pair of specs has the same display name and differs only in category, "1. SFP1
            // Details" or "2. SFP2 Details". The numeric prefixes on the categories are part of
            // the category strings. The descriptions record the unit of each raw value, because
            // the value itself is shown without conversion.
            SFP1Length1Spec = new PropertySpec("Length (9m) - km", typeof(string), "1. SFP1 Details",
                "Link length supported for 9/125 mm fiber, units of km", _sfp1Length1);
            SFP2Length1Spec = new PropertySpec("Length (9m) - km", typeof(string), "2. SFP2 Details",
                "Link length supported for 9/125 mm fiber, units of km", _sfp2Length1);
            SFP1Length2Spec = new PropertySpec("Length (9m)", typeof(string), "1. SFP1 Details",
                "Link length supported for 9/125 mm fiber, units of 100 m", _sfp1Length2);
            SFP2Length2Spec = new PropertySpec("Length (9m)", typeof(string), "2. SFP2 Details",
                "Link length supported for 9/125 mm fiber, units of 100 m", _sfp2Length2);
            SFP1Length3Spec = new PropertySpec("Length (50m)", typeof(string), "1. SFP1 Details",
                "Link length supported for 50/125 mm fiber, units of 10 m", _sfp1Length3);
            SFP2Length3Spec = new PropertySpec("Length (50m)", typeof(string), "2. SFP2 Details",
                "Link length supported for 50/125 mm fiber, units of 10 m", _sfp2Length3);
            SFP1Length4Spec = new PropertySpec("Length (62.5m)", typeof(string), "1. SFP1 Details",
                "Link length supported for 62.5/125 mm fiber, units of 10 m", _sfp1Length4);
            SFP2Length4Spec = new PropertySpec("Length (62.5m)", typeof(string), "2. SFP2 Details",
                "Link length supported for 62.5/125 mm fiber, units of 10 m", _sfp2Length4);
            SFP1Length5Spec = new PropertySpec("Length (Copper)", typeof(string), "1. SFP1 Details",
                "Link length supported for copper, units of m", _sfp1Length5);
            SFP2Length5Spec = new PropertySpec("Length (Copper)", typeof(string), "2. SFP2 Details",
                "Link length supported for copper, units of m", _sfp2Length5);
            SFP1VendorOUISpec = new PropertySpec("Vendor OUI", typeof(string), "1. SFP1 Details", 
                "SFP Transceiver Vendor IEEE Company ID", _sfp1VendorOUI);
            SFP2VendorOUISpec = new PropertySpec("Vendor OUI", typeof(string), "2. SFP2 Details",
                "SFP Transceiver Vendor IEEE Company ID", _sfp2VendorOUI);
            SFP1PNSpec = new PropertySpec("Vendor PN", typeof(string), "1. SFP1 Details", 
                "Part Number provided by SFP tranceiver vendor (ASCII)", _sfp1PN);
            SFP2PNSpec = new PropertySpec("Vendor PN", typeof(string), "2. SFP2 Details",
                "Part Number provided by SFP tranceiver vendor (ASCII)", _sfp2PN);
            SFP1VendorRevSpec = new PropertySpec("Vendor rev", typeof(string), "1. SFP1 Details", 
                "Revision level for part number provided by vendor (ASCII)", _sfp1VendorRev);
            SFP2VendorRevSpec = new PropertySpec("Vendor rev", typeof(string), "2. SFP2 Details",
                "Revision level for part number provided by vendor (ASCII)", _sfp2VendorRev);
            SFP1CCSpec = new PropertySpec("CC_BASE", typeof(string), "1. SFP1 Details",
                "Check code for Base ID Fields", _sfp1CC);
            SFP2CCSpec = new PropertySpec("CC_BASE", typeof(string), "2. SFP2 Details",
                "Check code for Base ID Fields", _sfp2CC);
            SFP1BRMaxSpec = new PropertySpec("BR, max", typeof(string), "1. SFP1 Details",
                "Upper bit rate margin, units of %", _sfp1BRMax);
            SFP2BRMaxSpec = new PropertySpec("BR, max", typeof(string), "2. SFP2 Details",
                "Upper bit rate margin, units of %", _sfp2BRMax);
            SFP1BRMinSpec = new PropertySpec("BR, min", typeof(string), "1. SFP1 Details",
                "Lower bit rate margin, units of %", _sfp1BRMin);
            SFP2BRMinSpec = new PropertySpec("BR, min", typeof(string), "2. SFP2 Details",
                "Lower bit rate margin, units of %", _sfp2BRMin);
            SFP1VendorSNSpec = new PropertySpec("Vendor SN", typeof(string), "1. SFP1 Details",
                "Serial number provided by vendor (ASCII)", _sfp1VendorSN);
            SFP2VendorSNSpec = new PropertySpec("Vendor SN", typeof(string), "2. SFP2 Details",
                "Serial number provided by vendor (ASCII)", _sfp2VendorSN);
            SFP1DateCodeSpec = new PropertySpec("Date code", typeof(string), "1. SFP1 Details",
                "Vendor's manufacturing date code consists of the date code (yy/mm/dd) followed by the vendor specific lot code (may be blank).", _sfp1DateCode);
            SFP2DateCodeSpec = new PropertySpec("Date code", typeof(string), "2. SFP2 Details",
                "Vendor's manufacturing date code consists of the date code (yy/mm/dd) followed by the vendor specific lot code (may be blank).", _sfp2DateCode);
            SFP1CCEXTSpec = new PropertySpec("CC_EXT", typeof(string), "1. SFP1 Details",
                "Check code for the Extended ID Fields", _sfp1CCEXT);
            SFP2CCEXTSpec = new PropertySpec("CC_EXT", typeof(string), "2. SFP2 Details",
                "Check code for the Extended ID Fields", _sfp2CCEXT);

            // The specs are added alternating slot 1 and slot 2. A new field needs a spec for each
            // slot, an Add call for each, a read-only line for each, and a branch in
            // GetValueProcessing.
            Add(SFP1Length1Spec);
            Add(SFP2Length1Spec);
            Add(SFP1Length2Spec);
            Add(SFP2Length2Spec);
            Add(SFP1Length3Spec);
            Add(SFP2Length3Spec);
            Add(SFP1Length4Spec);
            Add(SFP2Length4Spec);
            Add(SFP1Length5Spec);
            Add(SFP2Length5Spec);
            Add(SFP1VendorOUISpec);
            Add(SFP2VendorOUISpec);
            Add(SFP1PNSpec);
            Add(SFP2PNSpec);
            Add(SFP1VendorRevSpec);
            Add(SFP2VendorRevSpec);
            Add(SFP1CCSpec);
            Add(SFP2CCSpec);
            Add(SFP1BRMaxSpec);
            Add(SFP2BRMaxSpec);
            Add(SFP1BRMinSpec);
            Add(SFP2BRMinSpec);
            Add(SFP1VendorSNSpec);
            Add(SFP2VendorSNSpec);
            Add(SFP1DateCodeSpec);
            Add(SFP2DateCodeSpec);
            Add(SFP1CCEXTSpec);
            Add(SFP2CCEXTSpec);

            // Display state is set only after the spec has been added, and every one of the 28
            // specs is set to ReadOnly.
            SFP1Length1Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2Length1Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1Length2Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2Length2Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1Length3Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2Length3Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1Length4Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2Length4Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1Length5Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2Length5Spec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1VendorOUISpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2VendorOUISpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1PNSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2PNSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1VendorRevSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2VendorRevSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1CCSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2CCSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1BRMaxSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2BRMaxSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1BRMinSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2BRMinSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1VendorSNSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2VendorSNSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1DateCodeSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2DateCodeSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP1CCEXTSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
            SFP2CCEXTSpec.State = Agilent.BasebandStudio.PropertyGridLibrary.DisplayState.ReadOnly;
        }

        /// <summary>
        /// Answers a value request by comparing e.Property with each stored spec field in turn and
        /// copying the matching string into e.Value. The comparison relies on each field still
        /// holding the instance added in the constructor. A property that matches none of the 28
        /// specs leaves e.Value as it was. Values are read from fields and never from hardware, so
        /// a request only shows data that UpdateSfpDetails has already stored.
        /// </summary>
        protected override void GetValueProcessing(object sender, PropertySpecEventArgs e)
        {
            // The branches run in the same order as the Add calls. Only one branch can match,
            // because each spec is a distinct object.
            if (e.Property == SFP1Length1Spec)
            {
                e.Value = _sfp1Length1;
            }
            else if (e.Property == SFP2Length1Spec)
            {
                e.Value = _sfp2Length1;
            }
            else if (e.Property == SFP1Length2Spec)
            {
                e.Value = _sfp1Length2;
            }
            else if (e.Property == SFP2Length2Spec)
            {
                e.Value = _sfp2Length2;
            }
            else if (e.Property == SFP1Length3Spec)
            {
                e.Value = _sfp1Length3;
            }
            else if (e.Property == SFP2Length3Spec)
            {
                e.Value = _sfp2Length3;
            }
            else if (e.Property == SFP1Length4Spec)
            {
                e.Value = _sfp1Length4;
            }
            else if (e.Property == SFP2Length4Spec)
            {
                e.Value = _sfp2Length4;
            }
            else if (e.Property == SFP1Length5Spec)
            {
                e.Value = _sfp1Length5;
            }
            else if (e.Property == SFP2Length5Spec)
            {
                e.Value = _sfp2Length5;
            }
            else if (e.Property == SFP1VendorOUISpec)
            {
                e.Value = _sfp1VendorOUI;
            }
            else if (e.Property == SFP2VendorOUISpec)
            {
                e.Value = _sfp2VendorOUI;
            }
            else if (e.Property == SFP1PNSpec)
            {
                e.Value = _sfp1PN;
            }
            else if (e.Property == SFP2PNSpec)
            {
                e.Value = _sfp2PN;
            }
            else if (e.Property == SFP1VendorRevSpec)
            {
                e.Value = _sfp1VendorRev;
            }
            else if (e.Property == SFP2VendorRevSpec)
            {
                e.Value = _sfp2VendorRev;
            }
            else if (e.Property == SFP1CCSpec)
            {
                e.Value = _sfp1CC;
            }
            else if (e.Property == SFP2CCSpec)
            {
                e.Value = _sfp2CC;
            }
            else if (e.Property == SFP1BRMaxSpec)
            {
                e.Value = _sfp1BRMax;
            }
            else if (e.Property == SFP2BRMaxSpec)
            {
                e.Value = _sfp2BRMax;
            }
            else if (e.Property == SFP1BRMinSpec)
            {
                e.Value = _sfp1BRMin;
            }
            else if (e.Property == SFP2BRMinSpec)
            {
                e.Value = _sfp2BRMin;
            }
            else if (e.Property == SFP1VendorSNSpec)
            {
                e.Value = _sfp1VendorSN;
            }
            else if (e.Property == SFP2VendorSNSpec)
            {
                e.Value = _sfp2VendorSN;
            }
            else if (e.Property == SFP1DateCodeSpec)
            {
                e.Value = _sfp1DateCode;
            }
            else if (e.Property == SFP2DateCodeSpec)
            {
                e.Value = _sfp2DateCode;
            }
            else if (e.Property == SFP1CCEXTSpec)
            {
                e.Value = _sfp1CCEXT;
            }
            else if (e.Property == SFP2CCEXTSpec)
            {
                e.Value = _sfp2CCEXT;
            }
        }

        /// <summary>
        /// Refreshes both slots from the controller. It must run before the grid can show anything
        /// other than the placeholder. Slot 1 is handled fully before slot 2, and each slot is
        /// either read in full or reset in full, so the two slots never mix data.
        /// </summary>
        public void UpdateSfpDetails(HgController hgc)
        {
            // Work is done only when the controller is an HgRealHw. For any other controller,
            // including null, for which the is test is false, the method returns without touching
            // any field, so earlier values stay on screen.
            if (hgc is Agilent.BasebandStudio.N5103.Hardware.HgRealHw)
            {
                // For a present module, every field for this slot is overwritten with freshly read
                // data. For an absent one, all 14 fields are reset to "Not Available", so data
                // from a module that was removed does not linger.
                if (hgc.Sfp1Present)
                {
                    // Each read is a pair of steps: writing Sfp1Address selects a byte, and the
                    // following Sfp1Data read returns it. Reordering the pair, or reading twice
                    // after one address write, would attach a byte to the wrong field. Addresses
                    // 14 to 18 are stored as the raw value's string with no unit applied; for
                    // example, 20 read at address 15 is shown as "20", meaning 20 units of 100 m
                    // per the row description.
                    hgc.Sfp1Address = 14;
                    _sfp1Length1 = hgc.Sfp1Data.ToString();
                    hgc.Sfp1Address = 15;
                    _sfp1Length2 = hgc.Sfp1Data.ToString();
                    hgc.Sfp1Address = 16;
                    _sfp1Length3 = hgc.Sfp1Data.ToString();
                    hgc.Sfp1Address = 17;
                    _sfp1Length4 = hgc.Sfp1Data.ToString();
                    hgc.Sfp1Address = 18;
                    _sfp1Length5 = hgc.Sfp1Data.ToString();

                    // The field is cleared first because the loop appends to it. The three bytes
                    // at addresses 37 to 39 are joined by their string forms with no separator;
                    // bytes 0, 23 and 5 would give "0235".
                    _sfp1VendorOUI = "";
                    // The bounds are inclusive, so the loop reads exactly three addresses: 37, 38
                    // and 39.
                    for (int i = 37; i <= 39; i++)
                    {
                        hgc.Sfp1Address = (uint)i;
                        _sfp1VendorOUI = _sfp1VendorOUI + hgc.Sfp1Data;
                    }

                    // Each of the 16 bytes at addresses 40 to 55 becomes one character through
                    // Convert.ToChar. Padding characters are kept as read, so a short part number
                    // shows trailing spaces.
                    _sfp1PN = "";
                    for (int i = 40; i <= 55; i++)
                    {
                        hgc.Sfp1Address = (uint)i;
                        _sfp1PN = _sfp1PN + Convert.ToChar(hgc.Sfp1Data);
                    }

                    // Reads four characters from addresses 56 to 59, inclusive, with the same
                    // character conversion and no trimming.
                    _sfp1VendorRev = "";
                    for (int i = 56; i <= 59; i++)
                    {
                        hgc.Sfp1Address = (uint)i;
                        _sfp1VendorRev = _sfp1VendorRev + Convert.ToChar(hgc.Sfp1Data);
                    }

                    // The check code at address 63 is shown as a number only. It is not recomputed
                    // or compared against the other bytes here.
                    hgc.Sfp1Address = 63;
                    _sfp1CC = hgc.Sfp1Data.ToString();
                    // Addresses 66 and 67 are adjacent, and each gives a percentage shown as its
                    // raw value.
                    hgc.Sfp1Address = 66;
                    _sfp1BRMax = hgc.Sfp1Data.ToString();
                    hgc.Sfp1Address = 67;
                    _sfp1BRMin = hgc.Sfp1Data.ToString();

                    // Reads the 16-character serial number from addresses 68 to 83 in the same way
                    // as the part number.
                    _sfp1VendorSN = "";
                    for (int i = 68; i <= 83; i++)
                    {
                        hgc.Sfp1Address = (uint)i;
                        _sfp1VendorSN = _sfp1VendorSN + Convert.ToChar(hgc.Sfp1Data);
                    }

                    // Six single-character reads from addresses 84 to 89 build the date, with "/"
                    // added after the second and fourth characters. For example, the characters
                    // '0','9','1','2','3','1' give "09/12/31".
                    _sfp1DateCode = "";
                    hgc.Sfp1Address = 84;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data);

                    // The slash is appended after the character from address 85, so it sits
                    // between the first and second pairs.
                    hgc.Sfp1Address = 85;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data) + "/";
                    
                    hgc.Sfp1Address = 86;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data);

                    // The second slash follows the character from address 87 and separates the
                    // second and third pairs.
                    hgc.Sfp1Address = 87;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data) + "/";

                    hgc.Sfp1Address = 88;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data);

                    hgc.Sfp1Address = 89;
                    _sfp1DateCode = _sfp1DateCode + Convert.ToChar(hgc.Sfp1Data);

                    // Addresses 90 and 91 are read into locals rather than appended directly, so
                    // that they can be tested before being added to the text.
                    hgc.Sfp1Address = 90;
                    char lotCodeA = Convert.ToChar(hgc.Sfp1Data);

                    hgc.Sfp1Address = 91;
                    char lotCodeB = Convert.ToChar(hgc.Sfp1Data);

                    // The lot code is appended as ", " plus both characters unless both are
                    // spaces. For example, 'A' and ' ' give "09/12/31, A ", while two spaces leave
                    // "09/12/31".
                    if (lotCodeA != ' ' || lotCodeB != ' ')
                    {
                        _sfp1DateCode = _sfp1DateCode + ", " + lotCodeA + lotCodeB;
                    }

                    // The extended check code at address 95 is, like CC_BASE, shown as a raw
                    // number and not checked.
                    hgc.Sfp1Address = 95;
                    _sfp1CCEXT = hgc.Sfp1Data.ToString();
                }
                else
                {
                    // These are the same placeholder strings the fields start with, so an absent
                    // module looks the same as one that has never been read.
                    _sfp1Length1 = "Not Available";
                    _sfp1Length2 = "Not Available";
                    _sfp1Length3 = "Not Available";
                    _sfp1Length4 = "Not Available";
                    _sfp1Length5 = "Not Available";
                    _sfp1VendorOUI = "Not Available";
                    _sfp1PN = "Not Available";
                    _sfp1VendorRev = "Not Available";
                    _sfp1CC = "Not Available";
                    _sfp1BRMax = "Not Available";
                    _sfp1BRMin = "Not Available";
                    _sfp1VendorSN = "Not Available";
                    _sfp1DateCode = "Not Available";
                    _sfp1CCEXT = "Not Available";
                }

                // The slot 2 branch does not depend on the slot 1 outcome. One module can be
                // present while the other is absent.
                if (hgc.Sfp2Present)
                {
                    // This block mirrors the slot 1 block step for step, using Sfp2Address and
                    // Sfp2Data with the same addresses and formatting. A change to the layout or
                    // formatting of one slot has to be made in both.
                    hgc.Sfp2Address = 14;
                    _sfp2Length1 = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 15;
                    _sfp2Length2 = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 16;
                    _sfp2Length3 = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 17;
                    _sfp2Length4 = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 18;
                    _sfp2Length5 = hgc.Sfp2Data.ToString();

                    // As for slot 1, the three bytes at addresses 37 to 39 are concatenated as
                    // numbers with no separator.
                    _sfp2VendorOUI = "";
                    for (int i = 37; i <= 39; i++)
                    {
                        hgc.Sfp2Address = (uint)i;
                        _sfp2VendorOUI = _sfp2VendorOUI + hgc.Sfp2Data;
                    }

                    _sfp2PN = "";
                    for (int i = 40; i <= 55; i++)
                    {
                        hgc.Sfp2Address = (uint)i;
                        _sfp2PN = _sfp2PN + Convert.ToChar(hgc.Sfp2Data);
                    }

                    _sfp2VendorRev = "";
                    for (int i = 56; i <= 59; i++)
                    {
                        hgc.Sfp2Address = (uint)i;
                        _sfp2VendorRev = _sfp2VendorRev + Convert.ToChar(hgc.Sfp2Data);
                    }

                    hgc.Sfp2Address = 63;
                    _sfp2CC = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 66;
                    _sfp2BRMax = hgc.Sfp2Data.ToString();
                    hgc.Sfp2Address = 67;
                    _sfp2BRMin = hgc.Sfp2Data.ToString();

                    _sfp2VendorSN = "";
                    for (int i = 68; i <= 83; i++)
                    {
                        hgc.Sfp2Address = (uint)i;
                        _sfp2VendorSN = _sfp2VendorSN + Convert.ToChar(hgc.Sfp2Data);
                    }

                    // The date is built the same way as for slot 1: six characters with slashes
                    // after the second and fourth.
                    _sfp2DateCode = "";
                    hgc.Sfp2Address = 84;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data);

                    hgc.Sfp2Address = 85;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data) + "/";

                    hgc.Sfp2Address = 86;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data);

                    hgc.Sfp2Address = 87;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data) + "/";

                    hgc.Sfp2Address = 88;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data);

                    hgc.Sfp2Address = 89;
                    _sfp2DateCode = _sfp2DateCode + Convert.ToChar(hgc.Sfp2Data);

                    hgc.Sfp2Address = 90;
                    char lotCodeA = Convert.ToChar(hgc.Sfp2Data);

                    hgc.Sfp2Address = 91;
                    char lotCodeB = Convert.ToChar(hgc.Sfp2Data);

                    // The lot code is appended only when at least one of the two characters is not
                    // a space, matching the slot 1 rule.
                    if (lotCodeA != ' ' || lotCodeB != ' ')
                    {
                        _sfp2DateCode = _sfp2DateCode + ", " + lotCodeA + lotCodeB;
                    }

                    hgc.Sfp2Address = 95;
                    _sfp2CCEXT = hgc.Sfp2Data.ToString();
                }
                else
                {
                    _sfp2Length1 = "Not Available";
                    _sfp2Length2 = "Not Available";
                    _sfp2Length3 = "Not Available";
                    _sfp2Length4 = "Not Available";
                    _sfp2Length5 = "Not Available";
                    _sfp2VendorOUI = "Not Available";
                    _sfp2PN = "Not Available";
                    _sfp2VendorRev = "Not Available";
                    _sfp2CC = "Not Available";
                    _sfp2BRMax = "Not Available";
                    _sfp2BRMin = "Not Available";
                    _sfp2VendorSN = "Not Available";
                    _sfp2DateCode = "Not Available";
                    _sfp2CCEXT = "Not Available";
                }
            }
        }
        /// <summary>
        /// These fields are the identities GetValueProcessing compares against. Each must keep the
        /// instance that was added in the constructor, or its row would no longer be filled.
        /// </summary>
        PropertySpec SFP1Length1Spec;
        PropertySpec SFP2Length1Spec;
        PropertySpec SFP1Length2Spec;
        PropertySpec SFP2Length2Spec;
        PropertySpec SFP1Length3Spec;
        PropertySpec SFP2Length3Spec;
        PropertySpec SFP1Length4Spec;
        PropertySpec SFP2Length4Spec;
        PropertySpec SFP1Length5Spec;
        PropertySpec SFP2Length5Spec;
        PropertySpec SFP1VendorOUISpec;
        PropertySpec SFP2VendorOUISpec;
        PropertySpec SFP1PNSpec;
        PropertySpec SFP2PNSpec;
        PropertySpec SFP1VendorRevSpec;
        PropertySpec SFP2VendorRevSpec;
        PropertySpec SFP1CCSpec;
        PropertySpec SFP2CCSpec;
        PropertySpec SFP1BRMaxSpec;
        PropertySpec SFP2BRMaxSpec;
        PropertySpec SFP1BRMinSpec;
        PropertySpec SFP2BRMinSpec;
        PropertySpec SFP1VendorSNSpec;
        PropertySpec SFP2VendorSNSpec;
        PropertySpec SFP1DateCodeSpec;
        PropertySpec SFP2DateCodeSpec;
        PropertySpec SFP1CCEXTSpec;
        PropertySpec SFP2CCEXTSpec;

        /// <summary>
        /// These backing strings are shared between UpdateSfpDetails, which writes them, and
        /// GetValueProcessing, which reads them. Every one starts as "Not Available", the same
        /// placeholder used when a module is absent.
        /// </summary>
        private string _sfp1Length1 = "Not Available";
        private string _sfp2Length1 = "Not Available";
        private string _sfp1Length2 = "Not Available";
        private string _sfp2Length2 = "Not Available";
        private string _sfp1Length3 = "Not Available";
        private string _sfp2Length3 = "Not Available";
        private string _sfp1Length4 = "Not Available";
        private string _sfp2Length4 = "Not Available";
        private string _sfp1Length5 = "Not Available";
        private string _sfp2Length5 = "Not Available";
        private string _sfp1VendorOUI = "Not Available";
        private string _sfp2VendorOUI = "Not Available";
        private string _sfp1PN = "Not Available";
        private string _sfp2PN = "Not Available";
        private string _sfp1VendorRev = "Not Available";
        private string _sfp2VendorRev = "Not Available";
        private string _sfp1CC = "Not Available";
        private string _sfp2CC = "Not Available";
        private string _sfp1BRMax = "Not Available";
        private string _sfp2BRMax = "Not Available";
        private string _sfp1BRMin = "Not Available";
        private string _sfp2BRMin = "Not Available";
        private string _sfp1VendorSN = "Not Available";
        private string _sfp2VendorSN = "Not Available";
        private string _sfp1DateCode = "Not Available";
        private string _sfp2DateCode = "Not Available";
        private string _sfp1CCEXT = "Not Available";
        private string _sfp2CCEXT = "Not Available";
    }
}
