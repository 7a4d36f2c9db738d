-- Step database: one step of the process with its operations and their stored values.
CREATE TABLE CellType (CellID INT, CellPhase TEXT);
CREATE TABLE Step (StepID INT PRIMARY KEY, PlantID INT, OperatingInstructionsTemplatePath TEXT, OperatingInstructionsTemplateName TEXT);
