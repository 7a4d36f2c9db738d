-- Material database: materials, utilities and reaction data sets.
CREATE TABLE SavedQueries (Name TEXT PRIMARY KEY, SqlText TEXT);

-- MaterialTypeID: 1 pure component, 2 mixture, 3 phase (cell) material.
CREATE TABLE ActualMaterialCommon (MaterialID INT PRIMARY KEY, MaterialName TEXT NOT NULL, MaterialTypeID INT, Phase TEXT);
CREATE TABLE Utility (UtilityID INT PRIMARY KEY, UtilityName TEXT NOT NULL, AvailTemp DOUBLE NOT NULL, TempUOM TEXT NOT NULL, PseudocomponentID INT);
CREATE TABLE ReactionDataSetTable (ReactionDataSetID INT PRIMARY KEY, ReactionDataSetName TEXT);

INSERT INTO SavedQueries VALUES ('MaterialWPhaseAndType', 'SELECT MaterialID, MaterialName, MaterialTypeID, Phase FROM ActualMaterialCommon');
INSERT INTO SavedQueries VALUES ('Utilities', 'SELECT UtilityID, UtilityName, AvailTemp, TempUOM FROM Utility');
