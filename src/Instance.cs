using System;
using System.ComponentModel;
using System.Windows.Forms;


using System.Runtime.Serialization.Formatters;

using System.Data;
using VectorDraw.Serialize;


using ILVSLib;
using exnLib;

using exnMsrmnts2d;

namespace norriVel
{
    //Αντικείμενο στο οποίο καταχωρίζονται τα χαρακτηριστικά του κάθε στοιχείου επιμέτρησης (πέρα από την βάση που καταχωρίζονται τα projbuildings)
    public class Instance : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public const string DescrStr = "Descr";
        public const string HeightStr = "Height";
        public const string BlockValStr = "BlockVal";
        public const string WidthStr = "Width";
        public const string SlopeAngleStr = "SlopeAngle";
        public const string BaseOffsetStr = "BaseOffset";

        //Η επιμέτρηση στην οποία ανήκει το στοιχείο
        private Msrmnt2d m_Measurement = null;

        /// <summary>
        /// The measurement is required. EnableParam, BlockValDescr and the value transfers all
        /// dereference it.
        /// </summary>
        public Instance(Msrmnt2d msrmnt)
        {
            m_Measurement = msrmnt;
        }

        //Επαναφέρει όλα τα χαρακτηριστικά στις αρχικές τιμές
        public void ClearInstance()
        {
            Id = 0;
            Descr = "";
            Sign = 0;
            Data = "";
            Params = "";
            Height = 0;
            Width = 0;
            BlockVal = 0;
            // SlopeAngle is kept as display text, so it is reset to an empty string rather than
            // zero.
            SlopeAngle = "";
            BaseOffset = 0;
        }

        //ID του στοιχείου 
        public int Id { get; set; }

        //Περιγραφή του στοιχείου 
        private string m_Descr = "";
        public string Descr
        {
            get { return m_Descr; }
            set
            {
                // Events are raised only on a real change, so re-assigning the same value from
                // GetInstanceValues fires nothing.
                if (value != m_Descr)
                {
                    m_Descr = value;
                    NotifyPropertyChanged(DescrStr);
                }
            }
        }

        //Προσθετικό ή Αφαιρετικό
        public int Sign { get; set; }

        //Επεξήγηση στοιχείου 
        public string DescrSign
        {
            // Any Sign other than 1, including the 0 set by ClearInstance, shows as "(-)".
            get { return (Sign == 1 ? "(+)" : "(-)") + Descr; }
        }


        //Υψος στοιχείου
        private double m_Height = 0;
        public double Height
        {
            get
            {
                return m_Height;
            }

            set
            {
                if (value != m_Height)
                {
                    m_Height = value;
                    NotifyPropertyChanged(HeightStr);
                }
            }
        }

        private double m_BlockVal = 0;
        public double BlockVal
        {
            get
            {
                return m_BlockVal;
            }

            set
            {
                if (value != m_BlockVal)
                {
                    m_BlockVal = value;
                    NotifyPropertyChanged(BlockValStr);
                }
            }
        }

        private double m_Width = 0;
        public double Width
        {
            get { return m_Width; }
            set
            {
                if (value != m_Width)
                {
                    m_Width = value;
                    NotifyPropertyChanged(WidthStr);
                }
            }
        }

        private string m_SlopeAngle = "";
        public string SlopeAngle
        {
            get { return m_SlopeAngle; }
            set
            {
                if (value != m_SlopeAngle)
                {
                    m_SlopeAngle = value;
                    NotifyPropertyChanged(SlopeAngleStr);
                }
            }
        }

        private double m_BaseOffset = 0;
        public double BaseOffset
        {
            get { return m_BaseOffset; }
            set
            {
                if (value != m_BaseOffset)
                {
                    m_BaseOffset = value;
                    NotifyPropertyChanged(BaseOffsetStr);
                }
            }
        }

        //Στο εξής θα αποθηκεύονται όλες οι επιλογές που δεν παρουσιάζονται στη φόρμα
        public string Data { get; set; }

        //Το αντικείμενο που περιγράφει την επιμέτρηση έχει ορισμένες παραμέτρους που λαμβάνονται από άλλα αντικείμενα, όπως το ύψος του εδάφους κάθι μια γωνία του κτιρίου
        //Όπου υπολογίζονται οι παράμετροι αυτές τοποθετούνται στο παρακάτω string
        //Ο τρόπος που γίνονται αυτοί οι υπολογισμοί αποθηκεύονται στο string Data
        public string Params { get; set; }

        public DataTable ParamsTbl { get; set; }

        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Differences that IsZero treats as zero count as equal, so tiny float noise never
        /// triggers a rewrite.
        /// </summary>
        private bool ValsDiffer(double valNew, string valOriginal)
        {
            return !ilLIB.IsZero(valNew - ilLIB.s2d(valOriginal));
        }
        private string BlockValDescr
        {
            // Any type other than Length or Volume falls back to "Area", including Project.
            get { return m_Measurement.MSRMNTType == (int)eMsrmntBase.Length ? "Length" : m_Measurement.MSRMNTType == (int)eMsrmntBase.Volume ? "Volume" : "Area"; }
        }

        /// Απενεργοποιεί ή ενεργοποιεί την παράμετρο ανάλογα με τον τύπο της εργασίας
        /// Κάθε είδος εργασίας έχει παραμέτρους. Τα χαρακτηριστικά (Ύψος, Βάση, Βάθος, Έκταση, Μήκος,...) από την άλλη δεν διαφέρουν όσον αφορά στην οντότητα (Κτίριο, έδαφος λατομείο, Project...) 
        /// Έτσι ενεργοποιούνται οι διαθέσιμες παράμετροι ανάλογα με την οντότητα, ενώ απενεργοποιούνται εκείνες που δεν ορίζονται από το είδος της εργασίας. 
        public bool EnableParam(int instanceNo, string param)
        {
            // Project measurements expose no editable parameters.
            if (m_Measurement.MSRMNTType == (int)eMsrmntBase.Project) return false;

            int jobType = m_Measurement.MIJobType(instanceNo);
            string miData = m_Measurement.MIData(instanceNo);
            // A parameter whose token is "?" in the item's Data is disabled whatever the job type.
            if (ilLIB.ReadToken(param, miData, ";") == "?") return false;

            if (m_Measurement.MSRMNTType == (int)eMsrmntBase.Length)
            {
                // Length measurements enable only "Length", and only for job types 8 to 11
                // inclusive.
                return (param == "Length") && (jobType >= 8) && (jobType <= 11);
            }

            bool HasArea = (jobType == (int)eJobType.AreaIncline) ||
               (jobType == (int)eJobType.AreaSub) ||
               (jobType == (int)eJobType.AreaTopo) ||
               (jobType == (int)eJobType.AreaVertical);

            bool HasVolume = (jobType == (int)eJobType.Excavation) ||
               (jobType == (int)eJobType.FillBorders) ||
               (jobType == (int)eJobType.FillDistance) ||
               (jobType == (int)eJobType.LandVolume);

            if (m_Measurement.MSRMNTType == (int)eMsrmntBase.Area)
            {
                // For area job types, Height is offered only when a Height token already exists in
                // Data. BaseOffset is always offered.
                if (HasArea) return ((param == HeightStr) && ilLIB.TokenExists(param, miData, ";")) || (param == BaseOffsetStr);
                if (HasVolume) return (param == "Area");
                // Area measurements whose job type is neither area nor volume get Slope and
                // BaseOffset.
                return (param == "Slope") || (param == BaseOffsetStr);
            }

            // Here the measurement is Volume (or another non-Project, non-Length, non-Area type).
            if (HasVolume) return (param == "Volume");
            if (HasArea) return ((param == WidthStr) || (param == HeightStr)) || (param == BaseOffsetStr);
            return (param == HeightStr) || (param == BaseOffsetStr);
        }

        /// Καταχωρεί τα χαρακτηριστικά στο αντικείμενο που εισάγεται στις φόρμες
        /// (+, Κατασκευή Πλευρικής Επίχωσης, 0 , Height,3.3,BlockVals:...Length:...)
        /// διαβάζονται από το παρατιθέμενο αντικείμενο 
        /// # Sign,Descr,Id,Data
        public void GetInstanceValues(Instance inst)
        {
            Descr = inst.Descr;
            Sign = inst.Sign;
            Data = inst.Data;
            Params = inst.Params;
            Id = inst.Id;

            string tokenVal;

            var dat = Data;
            // Height and BlockVal are assigned only when their token is present ("?" means
            // absent), so a missing token keeps the current value. Width, Slope and BaseOffset are
            // always assigned from whatever ReadToken returns.
            if ((tokenVal = ilLIB.ReadToken(HeightStr, dat, ";")) != "?") Height = ilLIB.s2d(tokenVal);
            // The token name depends on the measurement type, so the same Data string yields a
            // different BlockVal under a Length, Area or Volume measurement.
            if ((tokenVal = ilLIB.ReadToken(BlockValDescr, dat, ";")) != "?") BlockVal = ilLIB.s2d(tokenVal);
            Width = ilLIB.s2d(ilLIB.ReadToken(WidthStr, dat, ";"));
            SlopeAngle = ilLIB.Num2View(ilLIB.ReadToken("Slope", dat, ";"));
            BaseOffset = ilLIB.s2d(ilLIB.ReadToken(BaseOffsetStr, dat, ";"));

            //# Descr,Height
            //Name: Περιγραφή,Value:XX;
            //Name: Ύψος έδουλου,Value:6.82;
            ParamsTbl = m_Measurement.LoadMeasurementParams(0, inst.Params);
        }

        /// Καταχωρίζει τα χαρακτηριστικά που καταχωρήθηκαν στις φόρμες
        /// στο αντικείμενο στο οποίο αποθηκεύεται η τελική εκδοχή των στοιχείων, ώστε να ανανεωθεί 
        /// διαβάζονται από το παρατιθέμενο αντικείμενο 
        /// # Sign,Descr,Id,Data
        /// 
        /// (+, Κατασκευή Πλευρικής Επίχωσης, 0 , Height,3.3,BlockVals:...Length:...)
        public bool SetInstanceValues(Instance inst)
        {
            // SlopeSt is computed from the incoming slope text but not read again in this method.
            var SlopeSt = inst.SlopeAngle.GetSlope();
            var chng = false;

            Descr = inst.Descr;
            Height = inst.Height;
            BlockVal = inst.BlockVal;
            Width = inst.Width;
            SlopeAngle = inst.SlopeAngle;
            BaseOffset = inst.BaseOffset;

            // Params is rebuilt from the edited table before Data is compared, so it is refreshed
            // even when the method returns false.
            Params = m_Measurement.PrepareMeasurementParams(inst.ParamsTbl);

            var dat = Data;
            // Each write below runs only when the parameter is enabled for this job type and the
            // value differs from the stored token, so unchanged values keep their original text in
            // Data. Example: Height 3.3 against a stored "3.30" counts as equal and leaves Data
            // untouched.
            if (EnableParam(Id, HeightStr) && ValsDiffer(Height, ilLIB.ReadToken(HeightStr, dat, ";")))
                dat = ilLIB.WriteToken(HeightStr, dat, Height.ToStr(), ";");

            // BlockVal is stored under "Length", "Area" or "Volume" according to the measurement
            // type, so it is written when any of those three names is enabled.
            if ((EnableParam(Id, "Length") || EnableParam(Id, "Area") || EnableParam(Id, "Volume")) && ValsDiffer(BlockVal, ilLIB.ReadToken(BlockValDescr, dat, ";")))
                dat = ilLIB.WriteToken(BlockValDescr, dat, BlockVal.ToStr(), ";");

            if (EnableParam(Id, WidthStr) && ValsDiffer(Width, ilLIB.ReadToken(WidthStr, dat, ";")))
                dat = ilLIB.WriteToken(WidthStr, dat, Width.ToStr(), ";");

            // Slope is compared as text, not as a number, and is written through Num2Calc, the
            // reverse of the Num2View used when reading it.
            if (EnableParam(Id, "Slope") && string.Compare(SlopeAngle, ilLIB.ReadToken("Slope", dat, ";")) != 0)
                dat = ilLIB.WriteToken("Slope", dat, ilLIB.Num2Calc(SlopeAngle), ";");

            if (EnableParam(Id, BaseOffsetStr) && ValsDiffer(BaseOffset, ilLIB.ReadToken(BaseOffsetStr, dat, ";")))
                dat = ilLIB.WriteToken(BaseOffsetStr, dat, BaseOffset.ToStr(), ";");

            //Παρατίθεται το Data που αντιστοιχεί στο αντικείμενο inst και επέστεψε από τη φόρμα
            if (dat != Data)
            {
                chng = true;
                Data = dat;
            }

            //Χαρακτηριστικά που αφορούν στην εργασία, διαβάζονται από την φόρμα της εισόδου. Συγκεκριμενοποιούνται ανάλογα με την διαθεσιμότητά τους, διότι ανάλογα με την εργασία.
            //Μερικές εργασίες διαθέτουν ως περιορισμό την γωνία των επιφανειών ως περιορισμό. Άλλες όχι και έχουν offset ως παράμετρο. Επισης η γωνία δεν υπολογίζεται για το μήκος. 

            return chng;
        }
    }
}
