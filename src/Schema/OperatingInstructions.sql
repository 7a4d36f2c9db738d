-- Operating-instructions database: templates and their standard statements.
CREATE TABLE SavedQueries (Name TEXT PRIMARY KEY, SqlText TEXT);

-- A template is named by the path and name that a step stores (Step.OperatingInstructionsTemplatePath/Name).
CREATE TABLE OperatingInstructionsTemplates (OperatingInstructionsTemplateID INT PRIMARY KEY, OperatingInstructionsTemplatePath TEXT NOT NULL,
  OperatingInstructionsTemplateName TEXT NOT NULL);
-- The standard statements of each template, in order; DefaultStandardStatement marks the default one.
CREATE TABLE StandardStatements (OperatingInstructionsTemplateID INT, StandardStatementID TEXT, StandardStatementOrder INT, DefaultStandardStatement BIT);
-- The statements of a template used most often with an operation type.
CREATE TABLE FrequentlyUsedStandardStatements (OperatingInstructionsTemplateID INT, OperationTypeID INT, StandardStatementID TEXT);

-- Parameters: template, operation type, default flag.
INSERT INTO SavedQueries VALUES ('QryPreferFrequentlyUsedStandardStatements',
 'SELECT s.StandardStatementID, s.StandardStatementOrder, s.DefaultStandardStatement
  FROM StandardStatements s INNER JOIN FrequentlyUsedStandardStatements f
   ON f.OperatingInstructionsTemplateID = s.OperatingInstructionsTemplateID AND f.StandardStatementID = s.StandardStatementID
  WHERE s.OperatingInstructionsTemplateID = ? AND f.OperationTypeID = ? AND s.DefaultStandardStatement = ?
  ORDER BY s.StandardStatementOrder');
-- Parameter: template.
INSERT INTO SavedQueries VALUES ('QryOperatingInstructionsStandardStatements',
 'SELECT StandardStatementID FROM StandardStatements WHERE OperatingInstructionsTemplateID = ? ORDER BY StandardStatementOrder');
