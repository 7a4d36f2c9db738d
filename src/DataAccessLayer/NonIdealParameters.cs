/*
 * Holds non-ideal parameter settings as plain mutable data: activity coefficients keyed by
 * material ID, a list of per-material Henry's constants with units, a list of material IDs, two
 * string flags and a model ID. No logic runs here; callers read and replace each part through its
 * property.
 */
using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.DataAccessLayer
{
    /// <summary>
    /// One Henry's constant entry. All three parts may be null, and nothing ties the unit string to
    /// the value.
    /// </summary>
    public class UserDefinedHenrysConstant
    {
        private Nullable<long> lMaterialID;
        private Nullable<double> dValue;
        private string sUOM;

        public Nullable<long> MaterialID
        {
            get { return lMaterialID; }
            set { lMaterialID = value; }
        }

        public Nullable<double> Value
        {
            get { return dValue; }
            set { dValue = value; }
        }

        public string UOM
        {
            get { return sUOM; }
            set { sUOM = value; }
        }

    }

    public class NonIdealParameters
    {
        /// <summary>
        /// Dictionary rejects a null key, so an entry for a null material ID cannot be stored here
        /// even though the key type allows null.
        /// </summary>
        private Dictionary<Nullable<long>, Nullable<double>> dUserDefinedActivityCoefficients;
        private List<UserDefinedHenrysConstant> lUserDefinedHenrysConstants;
        private List<Nullable<long>> lHenrysConstantMaterials;
        private string bUseHenrysConstants;
        private string bUseAspenPropertiesModel;
        private Nullable<long> lModelID;

        /// <summary>
        /// Starts each collection empty rather than null, the flags as empty strings and ModelID as
        /// 0, so a fresh object can be filled without null checks.
        /// </summary>
        public NonIdealParameters()
        {
            dUserDefinedActivityCoefficients = new Dictionary<Nullable<long>, Nullable<double>>();
            lUserDefinedHenrysConstants = new List<UserDefinedHenrysConstant>();
            lHenrysConstantMaterials = new List<Nullable<long>>();
            bUseHenrysConstants = "";
            bUseAspenPropertiesModel = "";
            lModelID = 0;
        }
        
        /// <summary>
        /// The setter replaces the whole collection reference, so a caller can set null and lose
        /// the constructor's empty default.
        /// </summary>
        public Dictionary<Nullable<long>, Nullable<double>> UserDefinedActivityCoefficients
        {
            get { return dUserDefinedActivityCoefficients; }
            set { dUserDefinedActivityCoefficients = value; }
        }

        public List<UserDefinedHenrysConstant> UserDefinedHenrysConstants
        {
            get { return lUserDefinedHenrysConstants; }
            set { lUserDefinedHenrysConstants = value; }
        }

        public List<Nullable<long>> HenrysConstantMaterials
        {
            get { return lHenrysConstantMaterials; }
            set { lHenrysConstantMaterials = value; }
        }

        public string UseHenrysConstants
        {
            get { return bUseHenrysConstants; }
            set { bUseHenrysConstants = value; }
        }

        public string UseAspenPropertiesModel
        {
            get { return bUseAspenPropertiesModel; }
            set { bUseAspenPropertiesModel = value; }
        }

        public Nullable<long> ModelID
        {
            get { return lModelID; }
            set { lModelID = value; }
        }
        
    }
}
