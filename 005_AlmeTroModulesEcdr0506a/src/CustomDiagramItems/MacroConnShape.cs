/*
 * Builds a fixed-size, locked Telerik diagram shape whose whole setup is driven by the BlockName
 * setter. Assigning a name that contains "Macro " followed by a block number parses that number
 * and computes BlockID. It then picks MacOutG or MacInG as the visual content, fills the six
 * pin-name dependency properties and adds six named connectors along one edge. The pin-name
 * setters accept values only once BlockName contains "Macro", so BlockName has to be set first.
 * The constructor makes the shape its own DataContext so bindings in the content can read the pin
 * names.
 */
using System;
using System.Windows;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    [Serializable]
    public class MacroConnShape : RadDiagramShape
    {
        public string Pin1Name
        {
            get { return (string)GetValue(Pin1NameProperty); }
            // Writes are dropped unless BlockName already contains "Macro". With the default empty
            // BlockName, any earlier assignment is ignored and the property keeps its empty-string
            // default. Pin2Name to Pin6Name follow the same rule.
            set
            {
                if(_BlockName.IndexOf("Macro")!=-1)
                    SetValue(Pin1NameProperty, value);
            }
        }

        public string Pin2Name
        {
            get { return (string)GetValue(Pin2NameProperty); }
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                    SetValue(Pin2NameProperty, value);
            }
        }

        public string Pin3Name
        {
            get { return (string)GetValue(Pin3NameProperty); }
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                    SetValue(Pin3NameProperty, value);
            }
        }

        public string Pin4Name
        {
            get { return (string)GetValue(Pin4NameProperty); }
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                    SetValue(Pin4NameProperty, value);
            }
        }

        public string Pin5Name
        {
            get { return (string)GetValue(Pin5NameProperty); }
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                    SetValue(Pin5NameProperty, value);
            }
        }

        public string Pin6Name
        {
            get { return (string)GetValue(Pin6NameProperty); }
            set
            {
                if (_BlockName.IndexOf("Macro") != -1)
                    SetValue(Pin6NameProperty, value);
            }
        }
        /// <summary>
        /// Mirrors BlockName. It has no public setter and is written only by the BlockName setter
        /// and the constructor.
        /// </summary>
        string _CustomText;
        public string CustomText
        {
            get
            {
                return _CustomText;
            }
        }

        /// <summary>
        /// Stride between BlockID ranges: input shapes add it once and output shapes add it twice
        /// to the 4864-based ID.
        /// </summary>
        private readonly int MaxBlocks = 21;

        private string _TypeKey;
        public string TypeKey
        {
            get
            {
                return _TypeKey;
            }
            set
            {
                _TypeKey = value;
            }
        }

        private SPN dt;
        public SPN InBlockSelect_SPN
        {
            get { return dt; }
            set { dt = value; }
        }

        private UInt16 du;
        public UInt16 BlockID
        {
            get { return du; }
            set { du = value; }
        }

        /// <summary>
        /// Starts empty rather than null so the IndexOf calls in the pin-name setters can run
        /// before BlockName is assigned.
        /// </summary>
        private string _BlockName = "";
        public string BlockName
        {
            get
            {
                return _BlockName;
            }
            set
            {
                // Every assignment also refreshes CustomText and TypeKey, the latter with all
                // spaces removed, so "Macro 3 In" gives "Macro3In".
                _BlockName = value;
                _CustomText = _BlockName;
                TypeKey = _BlockName.Replace(" ", "");

                int indexnum;
                // Only names containing "Macro " with its trailing space get an ID, content and
                // connectors; any other name only updates the text fields above.
                indexnum = _BlockName.IndexOf("Macro ");
                if (indexnum != -1)
                {
                    indexnum += "Macro ".Length;
                    int lenstr;
                    // The block number has one or two digits: a space after the first digit means
                    // length 1, otherwise length 2. At least two characters must follow "Macro "
                    // or Substring throws; "Macro 3 In" yields "3" and "Macro 12 In" yields "12".
                    lenstr = (_BlockName.Substring(indexnum + 1, 1) == " ") ? 1 : 2;
                    int bnum;
                    // Zero-based block index, so "3" gives bnum 2; Convert.ToUInt16 throws on text
                    // that is not a number.
                    bnum = Convert.ToUInt16(_BlockName.Substring(indexnum, lenstr)) - 1;

                    BlockID = (UInt16)(4864 + bnum);
                    UInt32 cnum;
                    // Each block owns 12 consecutive connector numbers, inputs in the lower six
                    // and outputs in the upper six; block index 2 gives cnum 24.
                    cnum = (uint)bnum * 12;

                    RadDiagramConnector conn;
                    // "Out" is tested before "In", so a name holding both takes the output branch.
                    if (_BlockName.IndexOf("Macro") != -1 && _BlockName.IndexOf("Out") != -1)
                    {
                        Pin1Name = "Out 1";
                        Pin2Name = "Out 2";
                        Pin3Name = "Out 3";
                        Pin4Name = "Out 4";
                        Pin5Name = "Out 5";
                        Pin6Name = "Out 6";

                        // Block index 2 gives BlockID 4866 + 42 = 4908, and cnum moves to the
                        // upper six numbers, 30.
                        BlockID += (UInt16)(MaxBlocks * 2);
                        cnum += 6;
                        Content = new MacOutG();

                        // Six connectors on the left edge (x = 0) at relative heights 0.15 to 0.9
                        // in steps of 0.15, named "A" plus 18001 + cnum onward; block index 2
                        // gives A18031 through A18036.
                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .15);
                        conn.Name = "A" + Convert.ToString(18001 + cnum);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .3);
                        conn.Name = "A" + Convert.ToString(18001 + cnum + 1);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .45);
                        conn.Name = "A" + Convert.ToString(18001 + cnum + 2);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .60);
                        conn.Name = "A" + Convert.ToString(18001 + cnum + 3);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .75);
                        conn.Name = "A" + Convert.ToString(18001 + cnum + 4);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(0, .9);
                        conn.Name = "A" + Convert.ToString(18001 + cnum + 5);
                        Connectors.Add(conn);
                    }
                    else if (_BlockName.IndexOf("Macro") != -1 && _BlockName.IndexOf("In") != -1)
                    {
                        Pin1Name = "In 1";
                        Pin2Name = "In 2";
                        Pin3Name = "In 3";
                        Pin4Name = "In 4";
                        Pin5Name = "In 5";
                        Pin6Name = "In 6";

                        // Block index 2 gives BlockID 4866 + 21 = 4887, and cnum stays at 24.
                        BlockID += (UInt16)MaxBlocks;
                        Content = new MacInG();
                        // Six connectors on the right edge (x = 1) at the same heights, named
                        // lowercase "a" plus 4864 + cnum onward; block index 2 gives a4888 through
                        // a4893.
                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .15);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .3);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum + 1);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .45);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum + 2);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .6);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum + 3);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .75);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum + 4);
                        Connectors.Add(conn);

                        conn = new RadDiagramConnector();
                        conn.Offset = new Point(1, .9);
                        conn.Name = "a" + Convert.ToString(4864 + (UInt16)cnum + 5);
                        Connectors.Add(conn);


                    }
                }
            }
        }

        /// <summary>
        /// Locks the shape against resizing, rotation, cut, copy, paste, deletion and editing. It
        /// is 85 wide by 240 high with a transparent border and background and zero padding.
        /// </summary>
        public MacroConnShape()
        {
            _CustomText = "";
            Thickness th1 = new Thickness
            {
                Bottom = 0,
                Left = 0,
                Right = 0,
                Top = 0
            };
            IsResizingEnabled = false;
            IsRotationEnabled = false;

            AllowCut = false;
            AllowCopy = false;
            AllowPaste = false;
            AllowDelete = false;
            IsEditable = false;

            Height = 240;
            Width = 85;

            BorderBrush = System.Windows.Media.Brushes.Transparent;
            Background = System.Windows.Media.Brushes.Transparent;
            Padding = th1;
            InBlockSelect_SPN = SPN.None;

            // Starts with no connectors; the BlockName setter adds the only ones the shape gets.
            Connectors.Clear();
            _CustomText = "";
            // Content bindings that inherit the DataContext resolve Pin1Name to Pin6Name and the
            // other properties against this instance.
            DataContext = this;
            X = -1;
            Y = -1;
        }

        /// <summary>
        /// Six string dependency properties, each defaulting to the empty string, hold the
        /// connector labels written by the BlockName setter.
        /// </summary>
        public static readonly DependencyProperty Pin1NameProperty = DependencyProperty.Register("Pin1Name",
            typeof(String), typeof(MacroConnShape), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Pin2NameProperty =
            DependencyProperty.Register("Pin2Name", typeof(String),
            typeof(MacroConnShape), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Pin3NameProperty =
DependencyProperty.Register("Pin3Name", typeof(String),
typeof(MacroConnShape), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Pin4NameProperty =
DependencyProperty.Register("Pin4Name", typeof(String),
typeof(MacroConnShape), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Pin5NameProperty =
DependencyProperty.Register("Pin5Name", typeof(String),
typeof(MacroConnShape), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Pin6NameProperty =
DependencyProperty.Register("Pin6Name", typeof(String),
typeof(MacroConnShape), new PropertyMetadata(string.Empty));
    }
}
