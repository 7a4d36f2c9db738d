-- Step database: one step of the process with its operations and their stored values.
CREATE TABLE CellType (CellID INT, CellPhase TEXT);
CREATE TABLE Step (StepID INT PRIMARY KEY, PlantID INT, OperatingInstructionsTemplatePath TEXT, OperatingInstructionsTemplateName TEXT,
  InputUOMSetID INT, ActivityCoefficientModel INT);
CREATE TABLE Stream (StreamID INT PRIMARY KEY, StepID INT, StreamName TEXT, SourceEquipmentID INT, DestinationEquipmentID INT, DestinationIsSink BIT);

-- Typed StepDataSet (src/ABPDTableDescriptors/StepDataSet.cs). IDs are written by the program:
-- new group, field, range and parameter rows are numbered in memory, and field and range rows
-- refer to their group by that number.
CREATE TABLE UnitProcedure (UnitProcedureID INT PRIMARY KEY);
CREATE TABLE [Operation-To-UnitProcedure] (OperationID INT, UnitProcedureID INT);
CREATE TABLE StepActivityCoefficients (MaterialID INT, ActivityCoefficient DOUBLE);
-- OperationID is the operation instance; OperationTypeID the kind of operation.
CREATE TABLE Operation (OperationID INT PRIMARY KEY, OperationTypeID INT, ModelTypeID INT, RecipeText TEXT, BatchPlusLabel TEXT);
CREATE TABLE TblGroupData (GroupID INT PRIMARY KEY, OperationID INT, GroupTypeID INT, GroupIndex INT, SequenceNumber INT);
CREATE TABLE TblFieldData (FieldID INT PRIMARY KEY, GroupID INT, FieldTypeID INT, SubGroupIndex INT, OpFieldID INT, LongValue INT, DoubleValue DOUBLE, StringValue TEXT, UOM TEXT);
CREATE TABLE TblRangeData (RangeID INT PRIMARY KEY, GroupID INT, SubGroupIndex INT, FieldTypeID INT, RangeTypeID INT, RangeCategory INT, Low DOUBLE, LowUOM TEXT, LowWidth SMALLINT, High DOUBLE, HighUOM TEXT, HighWidth SMALLINT);
CREATE TABLE OperationConditionalLogicParameter (ID INT PRIMARY KEY, CurrentOperationID INT, ConditionalLogic TEXT, OperationParameterID INT, Delay DOUBLE, DelayUOM TEXT);
