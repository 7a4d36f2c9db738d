-- Project database: the project's libraries and preferences.
CREATE TABLE TblLaborCategory (LaborGradeID INT PRIMARY KEY, LaborGrade TEXT NOT NULL);
CREATE TABLE TblRangeLibrary (RangeTypeID INT PRIMARY KEY, Description TEXT);
CREATE TABLE TblCommentLibrary (CommentTypeID INT PRIMARY KEY, Description TEXT NOT NULL);
CREATE TABLE StreamCategoryTable (StreamCategoryID INT PRIMARY KEY, StreamCategory TEXT);
