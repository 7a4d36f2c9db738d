//+===========================================================================
// FILE DESCRIPTION:  Enums
//                    named IDs of operation types, group types, group indexes,
//                    element (field) types, model types and range formats, as the
//                    step database and the Key encoding store them.
//                    Where the code itself shows an ID (a literal compared or saved
//                    beside the name), the member carries that value. The other
//                    members have IDs the code does not show; they are given
//                    unused numbers in their range (operations 33-..., groups
//                    2006xx, group indexes 3006xx, elements 1006xx), so they match
//                    no stored row by chance.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// Value type code given as the first argument of Key (TypeValues: 2 long, 3 string).
    /// </summary>
    public enum ConfigurationTypes
    {
        /// <summary>Entered field (check boxes), looked up for its presence only.</summary>
        DataEntry = 2,
        /// <summary>Selection field read back as its stored text.</summary>
        DataView = 3
    }

    /// <summary>
    /// Operation type IDs.
    /// </summary>
    public enum ABPDOperationTypeValues
    {
        // The seven operations whose composition grid (200001) rows are placed through the
        // GroupID/SubGroupIndex row map (OperationsDataManager.LoadDataValues: 78, 47, 10, 20, 21, 81, 24).
        EquipmentFeed = 78,
        EquipmentStorage = 47,
        ReactorFeed = 24,
        // The phase (Solid/Liquid) grid operations 10, 20, 21, 81 (key literals 100010000503 ...).
        Blend = 10,
        CIPWash = 20,
        DryEquipment = 21,
        EquipmentDryerPreparation = 81,
        // Container and weigh operations.
        DrumDiscard = 33,
        LoadContainersAdv = 34,
        ReturnContainersAdv = 35,
        WeighMEAdv = 36,
        WeighIngredientAdv = 37,
        WeighIngredient = 38,
        WeighIngredientMultiTare = 39,
        // The stop-condition elements 100780, 100908-100912 and 100901-100905, 100781 that
        // IsManualTransform lists for these two are saved by hand for operation types 17 and 14
        // (SaveRelVolatilityStopCondInDistill / ...InConcentrate).
        SlurryProcessing = 17,
        SetpointGroup = 14,
        // Its manual elements 100785, 100788, 100789, 100936, 100937, 100989, 100990 are those
        // of operation type 90.
        EquipmentCleanout = 90,
        // Saved through SaveMultipleTransferData for operation type 45.
        MultipleTransfer = 45
    }

    /// <summary>
    /// Group type IDs.
    /// </summary>
    public enum ABPDGroupTypeValues
    {
        // Operation 77: stored 100234 shows as 100799 (SavePackagingMaterialGridInFill).
        AdvancedBlend = 200114,
        // Operation 85: stored 100390 shows as 100779 (SaveEncapsulateProperties).
        MediumDestructionOutput = 200150,
        // Composition group.
        MatID = 200001,
        // Emission value group.
        EmissionControl = 200026,
        // ANSI configuration recipe text (saved into Operation.RecipeText).
        BatchData = 200511,
        // Operation 91 blend group (911570004152: BlendAdvanced SystemBlendComposition).
        BlendAdv = 200157,
        FeedStudy = 200600,
        ProcessLimitAdv = 200601,
        // Operation 45 groups saved with grid group indexes from 300026 (OperationsDataManager.SaveDataValues).
        MultTransferDurInfo = 200009,
        MultipleTransferAdv = 200158
    }

    /// <summary>
    /// Element (field) type IDs.
    /// </summary>
    public enum ABPDDataElementTypeValues
    {
        AdvBldComponentComposition = 100234,
        AdvBldComponentCompositionPercent = 100799,
        MediumDestructionOutAmount = 100390,
        MediumDestructionOutPercent = 100779,
        DiscardUnitsTotal = 100600,
        DiscardUnitsLoaded = 100601,
        DiscardGrossTotal = 100602,
        DiscardGross = 100603,
        MixerVentDestUnits = 100604,
        MixerVentDestination = 100605,
        // Recipe text element of group 200511.
        RecipeText = 100109,
        PurityRatiobefore = 100606,
        SysBldCmpIsPerMassTransform = 100607,
        BatchSizeIsUnit = 100608,
        TransferRate = 100609,
        TransferRateUnits = 100610,
        TransferRateExcessUnits = 100611,
        MatOrReprocessing = 100612,
        EmissionPathTemplateName = 100613,
        // Major equipment list of the emission value group (200026, 100094).
        EmissionObjID = 100094,
        // Emission model of the emission value group (200026, 100107).
        EmissionModelID = 100107,
        HenryConstantSource = 100614,
        GammaDevice = 100615,
        GammaCondenser = 100616,
        OVHdGamma1 = 100617,
        RunTimeOVHXGammaTowerT3 = 100618,
        GammaScrubber = 100619,
        GammaTowerDecanter = 100620
    }

    /// <summary>
    /// Group index IDs.
    /// </summary>
    public enum ABPDGroupIndexValues
    {
        EmissionControlEquipmentIndex = 300600,
        EmissionControlLimit = 300601,
        // First grid row of operation 45 (creatGroupIndexFromGrid: row 0 is 300026).
        MultipleTransferDurInfo = 300026
    }

    /// <summary>
    /// Emission model IDs of the MACT models.
    /// </summary>
    public enum ABPDModelTypeValues
    {
        FixRoof = 1,
        DryCoolingTower = 2,
        EquilibriumMEASE = 3,
        Fugitives = 4,
        WetCoolingTower = 5,
        HCl = 6,
        MEAUDAConsolidated = 7,
        MEASandH2S = 8,
        FracVolTray = 9,
        VolTray = 10,
        LiquidLiquidSeparator = 11,
        MultiCompFlowMix = 12
    }

    /// <summary>
    /// Range categories as TblRangeData.RangeCategory stores them; the same code list as
    /// RangeFormats, since a loaded category becomes the range's format.
    /// </summary>
    public enum ABPDRangeCategoryValues
    {
        Preference = 0,
        Absolute = 1,
        Distinct = 4,
        Operators = 8,
        DistinctValues = 9
    }

    /// <summary>
    /// Formats of a BPRange, saved as TblRangeData.RangeCategory. The level-control ranges are
    /// stored as category 6 (increase) and 7 (decrease).
    /// </summary>
    public enum RangeFormats
    {
        ClosedRange = 1,
        BufferedBlockRange = 2,
        BufferedBlockRange1Line = 3,
        ToggleLevelControl = 5,
        IncreaseLevelControl = 6,
        DecreaseLevelControl = 7
    }

    /// <summary>
    /// Group type IDs (coating, transfer and model-dependent groups).
    /// </summary>
    public enum GroupTypes
    {
        // Operation 74 group whose element 100331 holds "Fluid Bed Coating" or "Pan Coating".
        MembersOfSolutionCoating = 200108,
        // Operation 74 low-limit grids (SavePanAndFluidBedCoatingGroup: groups 200128, 200129).
        PanCoatingLowLimits = 200128,
        FluidBedCoatingLowLimits = 200129,
        ApolloStateSettings = 200602,
        OperatingInstructions = 200603,
        XferInputs = 200604,
        XferOutputs = 200605,
        TempPressTypeAndValues = 200606,
        TempPressDpTypeAndValues = 200607
    }

    /// <summary>
    /// Field (element) type IDs used with GroupTypes.
    /// </summary>
    public enum FieldTypes
    {
        CoatingType = 100331,
        Lot = 100621,
        OutputAmount = 100622,
        OutputAmountMode = 100623,
        ApproachToSaturationType = 100624,
        HeatDuty = 100625,
        AddPressureLimitation = 100626,
        AddDpLimitation = 100627,
        StepTemp = 100628,
        DistillOutputAmount = 100629,
        DistillOutputAmountMode = 100630
    }

    /// <summary>
    /// Group index IDs used with GroupTypes.
    /// </summary>
    public enum GroupIndexes
    {
        // First grid row of operation 74 (creatGroupIndexFromGrid: row 0 is 300064).
        Index0 = 300064,
        Index11 = 300011,
        Index12 = 300012,
        Index24 = 300024
    }

    /// <summary>
    /// Operation type IDs used with GroupTypes.
    /// </summary>
    public enum OperationTypes
    {
        Set = 40,
        LoadTransfer = 41,
        // OT_Concentrate and OT_Distillation (OperationsDataManager.SaveOperationSpecific).
        Concentrate = 14,
        Distill = 17
    }

    /// <summary>
    /// Operation model type IDs (Operation.ModelTypeID) of the concentrate and distillation models.
    /// </summary>
    public enum ModelTypes
    {
        Flash = 75,
        Stahl = 76,
        ThinFilm = 77,
        Film = 78
    }

    /// <summary>
    /// Element (field) type IDs of screen elements that a stored field is loaded into.
    /// </summary>
    public enum DataElementAttributes
    {
        // Operation 74, group 200128: stored 100051 shows as 100999 (SavePanAndFluidBedCoatingGroup).
        CMDRecordNumber = 100999,
        // An unchecked operating-instruction box is saved under 100225 (SaveOperatingInstructionCheckBox).
        OpInstOMSTEP = 100225,
        SourceUOMSetArray = 100631,
        DestUOMSetArray = 100632,
        OutputAmountTotFlash = 100633,
        OutputAmountTotStahl = 100634,
        OutputAmountTotThinFilm = 100635,
        OutputAmountKeyFlash = 100636,
        OutputAmountKeyStahl = 100637,
        OutputAmountKeyThinFilm = 100638,
        OutputAmountMode = 100639,
        HeatDutyFlash = 100640,
        HeatDutyStahl = 100641,
        HeatDutyThinFilm = 100642,
        HeatDutyFlashWithPress = 100643,
        HeatDutyFlashWithDp = 100644,
        StepTempFlash = 100645,
        StepTempStahl = 100646,
        StepTempThinFilm = 100647,
        StepTempFlashWithPress = 100648,
        StepTempFlashWithDp = 100649,
        DistillOutputAmountTotFlash = 100650,
        DistillOutputAmountTotStahl = 100651,
        DistillOutputAmountTotThinFilm = 100652,
        DistillOutputAmountKeyFlash = 100653,
        DistillOutputAmountKeyStahl = 100654,
        DistillOutputAmountKeyThinFilm = 100655,
        DistillOutputAmountMode = 100656
    }

    /// <summary>
    /// Group type IDs of data dialogs.
    /// </summary>
    public enum DataGroupType
    {
        DGT_CharacteristicListHeatTransferOption = 200608,
        DGT_ListEquipmentWithInternalID = 200609
    }

    /// <summary>
    /// Operation type IDs.
    /// </summary>
    public enum OperationType
    {
        UtilityOperation = 42
    }

    /// <summary>
    /// Group type IDs.
    /// </summary>
    public enum TableGroupType
    {
        DataFileStep = 200610,
        DataFileType = 200611,
        Utilities = 200612
    }

    /// <summary>
    /// Element (field) type IDs.
    /// </summary>
    public enum TableElelmentType
    {
        Path = 100657,
        MSAccessFile = 100658,
        CalculatedUtilityFlowInProcessUnits = 100659,
        Utility = 100660
    }

    /// <summary>
    /// Material property type IDs: the keys of MaterialBase.Properties.
    /// </summary>
    public enum PropertyType
    {
        Phase = 1
    }

    /// <summary>
    /// How a class of equipment processes material.
    /// </summary>
    public enum TypeEquipmentProcess
    {
        Batch,
        Continuous
    }
}
