//+===========================================================================
// FILE DESCRIPTION:  Material
//                    a material of the material database with its properties,
//                    and a utility (steam, cooling water, ...), which is made of
//                    a pseudocomponent material.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System.Collections.Generic;

    /// <summary>
    /// One material with its property values, keyed by property type (PropertyType).
    /// </summary>
    public class MaterialBase
    {
        private readonly Dictionary<long, MaterialProperty> properties = new Dictionary<long, MaterialProperty>();

        public IDictionary<long, MaterialProperty> Properties
        {
            get { return properties; }
        }
    }

    /// <summary>
    /// The value of one material property, as text.
    /// </summary>
    public class MaterialProperty
    {
        public MaterialProperty(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// A utility; its physical properties are those of its pseudocomponent material.
    /// </summary>
    public class Utility : MaterialBase
    {
        public Utility(MaterialBase pseudocomponent)
        {
            Pseudocomponent = pseudocomponent;
        }

        /// <summary>
        /// The material the utility is made of; null when the material database names none.
        /// </summary>
        public MaterialBase Pseudocomponent { get; private set; }
    }
}
