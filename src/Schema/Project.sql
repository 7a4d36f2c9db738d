-- Project database: the project's libraries and preferences.
CREATE TABLE TblLaborCategory (LaborGradeID INT PRIMARY KEY, LaborGrade TEXT NOT NULL);
CREATE TABLE TblRangeLibrary (RangeTypeID INT PRIMARY KEY, Description TEXT);
CREATE TABLE TblCommentLibrary (CommentTypeID INT PRIMARY KEY, Description TEXT NOT NULL);
CREATE TABLE StreamCategoryTable (StreamCategoryID INT PRIMARY KEY, StreamCategory TEXT);
CREATE TABLE TblStaticListLibrary (ListName TEXT NOT NULL, [Key] TEXT NOT NULL, DisplayName TEXT NOT NULL, [Value] TEXT NOT NULL);

-- Typed ProjectDataSet (src/ABPDTableDescriptors/ProjectDataSet.cs); TblCommentLibrary is above.
CREATE TABLE TblUOMSetDetail (UOMSetID INT, UOMType TEXT, Unit TEXT, PRIMARY KEY (UOMSetID, UOMType));
CREATE TABLE [PREFER-UnitsOfMeasureSet] (InputUOMSetID INT);
CREATE TABLE [PREFER-Models] (ModelID INT PRIMARY KEY);
CREATE TABLE [PREFER-OperationDefaults] (OPDefaultID DOUBLE PRIMARY KEY, CurrentDefaultValue DOUBLE, CurrentValueUOM TEXT);
CREATE TABLE [PREFER-VaporEmissionModels] (OperationTypeID INT, EquipmentFieldTypeID INT, AirEmissionModelID INT);
CREATE TABLE [PREFER-PhysicalPropertyModels] (PhysicalProperty TEXT, ModelName TEXT);
CREATE TABLE [PREFER-DefaultECP] (EquipmentID INT, EmissionControlPathID INT);

-- Emission control paths of each plant, and the air emission models of each operation type
-- (drop-down lists, src/DataAccessLayer/PackagingMaterialList.cs).
CREATE TABLE TblEmissionControlPath (EmissionControlPathID INT PRIMARY KEY, EmissionControlPathName TEXT, PlantID INT);
CREATE TABLE AirEmissionCorrespondenceLibrary (OperationTypeID INT, AirEmissionModelID INT, AirEmissionModelName TEXT);
