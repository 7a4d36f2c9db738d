-- Equipment database: the plant's actual equipment, its classes and properties.
CREATE TABLE SavedQueries (Name TEXT PRIMARY KEY, SqlText TEXT);

CREATE TABLE EquipmentClass (EquipmentClassID INT PRIMARY KEY, EquipmentClassName TEXT, EquipmentType TEXT);
CREATE TABLE CustomEquipmentClass (EquipmentClassID INT PRIMARY KEY, EquipmentClassName TEXT, EquipmentType TEXT);
CREATE TABLE EquipmentDropDown (EquipClassID INT, DropDownCategory TEXT);
CREATE TABLE CustomEquipmentDropDown (EquipClassID INT, DropDownCategory TEXT);
CREATE TABLE ActualEquipmentCommon (ActualEquipmentID INT PRIMARY KEY, BPTag TEXT NOT NULL, EquipmentClassID INT, PlantID INT);
CREATE TABLE ActualEquipmentProperty (ActualEquipmentID INT, EquipmentPropertyID INT, DoubleValue DOUBLE, ValueUOM TEXT, TextValue TEXT);
CREATE TABLE ActualPackagingMaterialCommon (ActualPackagingMaterialID INT PRIMARY KEY, PackagingMaterialName TEXT UNIQUE, PackagingMaterialClassID INT);

-- Parameters: the drop-down category, then the plant.
INSERT INTO SavedQueries VALUES ('QryEquipmentForPlantAndCategoryWithCapacity',
 'SELECT e.BPTag, e.ActualEquipmentID AS ActualEquipID,
   (SELECT p.DoubleValue FROM ActualEquipmentProperty p WHERE p.ActualEquipmentID = e.ActualEquipmentID AND p.EquipmentPropertyID = 1) AS Capacity,
   (SELECT p.ValueUOM FROM ActualEquipmentProperty p WHERE p.ActualEquipmentID = e.ActualEquipmentID AND p.EquipmentPropertyID = 1) AS CapacityUOM,
   (SELECT p.TextValue FROM ActualEquipmentProperty p WHERE p.ActualEquipmentID = e.ActualEquipmentID AND p.EquipmentPropertyID = 65) AS MaterialOfConstruction,
   (SELECT p.TextValue FROM ActualEquipmentProperty p WHERE p.ActualEquipmentID = e.ActualEquipmentID AND p.EquipmentPropertyID = 88) AS LineMaterial
  FROM ActualEquipmentCommon e
  WHERE e.EquipmentClassID IN (SELECT EquipClassID FROM (SELECT EquipClassID, DropDownCategory FROM EquipmentDropDown
                                 UNION ALL SELECT EquipClassID, DropDownCategory FROM CustomEquipmentDropDown) WHERE DropDownCategory = ?)
   AND e.PlantID = ?');
