//+===========================================================================
// FILE DESCRIPTION:  LayerData
//                    one layer of a layered composition.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A named layer with its amount and basis, and its materials with their amounts; the two
    /// material lists run in parallel.
    /// </summary>
    public class LayerData
    {
        private string layerName;
        private double layerAmount;
        private string layerAmountUOM;
        private string compositionBasis;
        private bool retainLayer;
        private readonly List<Int64> materialIDs = new List<Int64>();
        private readonly List<double> materialAmounts = new List<double>();

        public LayerData()
        {
        }

        public string LayerName
        {
            get { return layerName; }
            set { layerName = value; }
        }

        /// <summary>
        /// The stored amount of the layer (field 100004), with its unit.
        /// </summary>
        public double LayerAmount
        {
            get { return layerAmount; }
            set { layerAmount = value; }
        }

        public string LayerAmountUOM
        {
            get { return layerAmountUOM; }
            set { layerAmountUOM = value; }
        }

        /// <summary>
        /// The composition basis text of the layer (field 100236).
        /// </summary>
        public string CompositionBasis
        {
            get { return compositionBasis; }
            set { compositionBasis = value; }
        }

        /// <summary>
        /// True when the layer is kept (field 100409 stored).
        /// </summary>
        public bool RetainLayer
        {
            get { return retainLayer; }
            set { retainLayer = value; }
        }

        public List<Int64> MaterialIDs
        {
            get { return materialIDs; }
        }

        public List<double> MaterialAmounts
        {
            get { return materialAmounts; }
        }
    }
}
