-- Language database: labels, help text and recipe text of the operations.
CREATE TABLE SavedQueries (Name TEXT PRIMARY KEY, SqlText TEXT);

-- Recipe text (src/DataAccessLayer/Language/LanguageDBManager.cs). SortOrder is SMALLINT: the
-- converter reads it as a 16-bit integer.
CREATE TABLE TblSpecialStrings (StringTypeID INT PRIMARY KEY, RecipeString TEXT NOT NULL);
CREATE TABLE TblRangeRecipe (RangeSpecificationType INT PRIMARY KEY, RangeHead TEXT, RangeMid TEXT, RangeTail TEXT);
CREATE TABLE TblGroupRecipe (GroupTypeID INT, Head TEXT, FieldTypeID INT, Tail TEXT, SortOrder SMALLINT, Version INT);
CREATE TABLE TblOperationGroupRecipe (OperationGroupID INT, Head TEXT, FieldTypeID INT, Tail TEXT, SortOrder SMALLINT, Version INT);
CREATE TABLE TblOperationGroupText (OperationGroupID INT, Head TEXT, Separator TEXT, LastSeparator TEXT, Tail TEXT);
-- A field type of -1 selects every field of the group.
INSERT INTO SavedQueries VALUES ('QryGroupFieldRecipe',
 'SELECT Head, FieldTypeID, Tail, SortOrder FROM TblGroupRecipe WHERE GroupTypeID = ? AND ? IN (-1, FieldTypeID) AND Version = ? ORDER BY SortOrder');
INSERT INTO SavedQueries VALUES ('QryOperationGroupFieldRecipe',
 'SELECT TblOperationGroupRecipe.Head, TblOperationGroupRecipe.FieldTypeID, TblOperationGroupRecipe.Tail, TblOperationGroupRecipe.SortOrder FROM TblOperationGroupRecipe INNER JOIN TblOperationGroupLibrary ON TblOperationGroupRecipe.OperationGroupID = TblOperationGroupLibrary.OperationGroupID WHERE TblOperationGroupLibrary.OperationTypeID = ? AND TblOperationGroupLibrary.GroupTypeID = ? AND TblOperationGroupLibrary.GroupIndex = ? AND TblOperationGroupRecipe.Version = ? AND ? IN (-1, TblOperationGroupRecipe.FieldTypeID) ORDER BY TblOperationGroupRecipe.SortOrder');
INSERT INTO SavedQueries VALUES ('QryOperationGroupRecipe',
 'SELECT TblOperationGroupText.Head, TblOperationGroupText.Tail, TblOperationGroupText.Separator, TblOperationGroupText.LastSeparator FROM TblOperationGroupText INNER JOIN TblOperationGroupLibrary ON TblOperationGroupText.OperationGroupID = TblOperationGroupLibrary.OperationGroupID WHERE TblOperationGroupLibrary.OperationTypeID = ? AND TblOperationGroupLibrary.GroupTypeID = ? AND TblOperationGroupLibrary.GroupIndex = ?');

-- Labels of the tooltips (src/DataAccessLayer/TooltipDataManager.cs); TblOperationGroupLibrary
-- also names the operation groups of the recipe queries above.
CREATE TABLE TblOperationGroupLibrary (OperationGroupID INT PRIMARY KEY, OperationTypeID INT, GroupTypeID INT, GroupIndex INT, GroupLabelID INT);
CREATE TABLE TblGroupLabelLibrary (GroupLabelID INT PRIMARY KEY, GroupLabel TEXT);
CREATE TABLE TblOperationGroupFieldLibrary (OperationGroupID INT, FieldTypeID INT, FieldLabelID INT);
CREATE TABLE TblFieldLabelLibrary (FieldLabelID INT PRIMARY KEY, FieldLabel TEXT);
