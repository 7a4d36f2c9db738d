/*
 * Checks language and list lookups against seeded test databases. For LanguageDBManager it covers
 * the recipe, group text, special string and range queries, and dropping cached text when the
 * database path changes. It also covers how StaticListDataManager merges database lists with
 * built-in lists, and the tooltip text TooltipManager composes for an element. The language
 * manager is a singleton shared by the tests, so each test sets DatabasePath before its first
 * query. The tooltip asserts compare the whole composed string, built from the group and field
 * label tables and the element's error and warning lists.
 */
using System.Windows.Forms;
using BelneLia.BatchPlus.ApplicationABPD;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.DataAccessLayer.Language;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace BackEnd.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void RecipeTextComesFromTheLanguageDatabase()
        {
            var db = new TestDb();
            // The 'Later ' recipe row belongs to version 1, so the version-0 query below returns
            // only the other two rows of group 1.
            TestDb.Run(db.Paths.FullPathLanguageDatabase,
                "INSERT INTO TblOperationGroupLibrary VALUES (1, 5, 200001, 300001, NULL);" +
                "INSERT INTO TblOperationGroupRecipe VALUES (1, 'Charge ', 100005, ' to the vessel', 2, 0), (1, 'Heat to ', 100006, NULL, 1, 0), (1, 'Later ', 100007, '', 1, 1);" +
                "INSERT INTO TblGroupRecipe VALUES (200002, 'Stir at ', 100008, ' rpm', 1, 0);" +
                "INSERT INTO TblOperationGroupText VALUES (1, 'Add ', ', ', ' and ', '.');" +
                "INSERT INTO TblSpecialStrings VALUES (1, 'then');" +
                "INSERT INTO TblRangeRecipe VALUES (3, 'between ', ' and ', '');");
            var lang = LanguageDBManager.GetLanguageDBManagerSingleton();
            lang.DatabasePath = db.Paths.FullPathLanguageDatabase;

            RecipeData[] fields;
            lang.GetOperationGroupRecipe(5, 200001, 300001, 0, out fields);
            // Fields come back ordered by sort order, so 'Heat to ' (1) comes before 'Charge ' (2)
            // even though it was inserted second.
            Assert.Equal(new[] { "Heat to ", "Charge " }, new[] { fields[0].strHead, fields[1].strHead });
            Assert.Equal(100006, fields[0].nFieldID);
            Assert.Equal((short)2, fields[1].nSortOrder);
            Assert.Equal(" to the vessel", fields[1].strTail);
            // nGroupIndex carries the group index 300001 that was passed to the query.
            Assert.Equal(300001, fields[1].nGroupIndex);

            RecipeData[] generic;
            lang.GetGenericGroupRecipe(200002, 0, out generic);
            Assert.Equal(" rpm", Assert.Single(generic).strTail);
            // Generic group recipes carry no operation type.
            Assert.Null(generic[0].nOperationTypeID);

            OperationGroupText? text;
            lang.GetOperationGroupText(5, 200001, 300001, out text);
            // The four parts are joined with "|" so one assert covers the whole text row.
            Assert.Equal("Add |, | and |.", text.Value.strHead + "|" + text.Value.strSeparator + "|" + text.Value.strLastSeparator + "|" + text.Value.strTail);

            Assert.Equal("then", lang.GetSpecialRecipeString(1));
            // A missing special string gives an empty string, while a missing range (4) gives
            // null.
            Assert.Equal("", lang.GetSpecialRecipeString(2));
            Assert.Equal(" and ", lang.GetRangeData(3).Value.rangeMid);
            Assert.Null(lang.GetRangeData(4));
        }

        [Fact]
        public void ANewDatabasePathDropsTheCachedText()
        {
            var first = new TestDb();
            var second = new TestDb();
            TestDb.Run(first.Paths.FullPathLanguageDatabase,
                "INSERT INTO TblGroupRecipe VALUES (200002, 'Stir', 100008, NULL, 1, 0); INSERT INTO TblSpecialStrings VALUES (1, 'then');");
            TestDb.Run(second.Paths.FullPathLanguageDatabase,
                "INSERT INTO TblGroupRecipe VALUES (200002, 'Ruehren', 100008, NULL, 1, 0); INSERT INTO TblSpecialStrings VALUES (1, 'dann');");
            var lang = LanguageDBManager.GetLanguageDBManagerSingleton();
            RecipeData[] generic;

            lang.DatabasePath = first.Paths.FullPathLanguageDatabase;
            lang.GetGenericGroupRecipe(200002, 0, out generic);
            Assert.Equal("then", lang.GetSpecialRecipeString(1));
            // The reads after the switch only return 'Ruehren' and 'dann' if the new path replaced
            // the text cached from the first database.
            lang.DatabasePath = second.Paths.FullPathLanguageDatabase;
            lang.GetGenericGroupRecipe(200002, 0, out generic);
            Assert.Equal("Ruehren", generic[0].strHead);
            Assert.Equal("dann", lang.GetSpecialRecipeString(1));
            // A version with no rows gives null.
            lang.GetGenericGroupRecipe(200002, 1, out generic);
            Assert.Null(generic);
        }

        [Fact]
        public void StaticListsMergeTheDatabaseWithTheBuiltInLists()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathProject,
                "INSERT INTO TblStaticListLibrary VALUES ('Phase', 'L', 'Liquid', '1'), ('Phase', 'S', 'Solid', '2'), ('Shape', 'C', 'Cube', 'c'), ('ChargeBasis', 'X', 'Old', 'x');");
            var lists = StaticListDataManager.GetStaticListDataManager(db.Paths.FullPathProject);

            // GetListType maps a display value to the last column, and GetKey maps it back to the
            // key column.
            Assert.Equal("2", lists.GetListType("Phase")["Solid"]);
            Assert.Equal("S", lists.GetKey("Phase", "Solid"));
            // "InternalID:" followed by comma-separated list names merges those lists in the given
            // order.
            Assert.Equal("Cube", lists.GetDisplayValue("InternalID:Phase,Shape", "C"));
            Assert.Equal(new[] { "Liquid", "Solid", "Cube" }, lists.GetDisplayList("InternalID:Phase,Shape"));
            // A list of ABPDTypes.BPBT.xml replaces the database list of the same name.
            Assert.Equal(new[] { "Component", "Vessel Amount" }, lists.GetDisplayList("ChargeBasis"));
            // The database's 'Old' entry is replaced along with its list, so no key is found for
            // it.
            Assert.Null(lists.GetKey("ChargeBasis", "Old"));

            var types = OperationsTypeManager.GetOperationsTypeManagerSingleton();
            // OperationsTypeManager reaches the same database list through the project paths, and
            // an unknown list name gives null.
            Assert.Equal("1", types.GetListType(db.Paths, "Phase")["Liquid"]);
            Assert.Null(types.GetListType(db.Paths, "NoSuchList"));
        }

        [Fact]
        public void TooltipNamesTheElementAndListsItsMessagesOnTheControl()
        {
            var db = new TestDb();
            TestDb.Run(db.Paths.FullPathLanguageDatabase,
                "INSERT INTO TblGroupLabelLibrary VALUES (7, 'Comments');" +
                "INSERT INTO TblOperationGroupLibrary VALUES (1, 5, 200001, 0, 7);" +
                "INSERT INTO TblFieldLabelLibrary VALUES (8, 'Comment text');" +
                "INSERT INTO TblOperationGroupFieldLibrary VALUES (1, 100011, 8);" +
                "INSERT INTO TblOperationGroupLibrary VALUES (2, 22, 200004, 0, NULL);" +
                "INSERT INTO TblFieldLabelLibrary VALUES (9, 'Charge basis');" +
                "INSERT INTO TblOperationGroupFieldLibrary VALUES (2, 100196, 9);");
            var dop = new DataOperation(5, 1, 1, db.Paths);
            DataElement de = dop.AddDataElement(new Key(3, 5, 0, 200001, 100011));
            de.Add();
            de.ErrorMessages_Add(new DataElementError("Too long"));
            de.ErrorMessages_Add(new DataElementError("Empty line"));
            de.WarningMessages_Add(new DataElementWarning("Not saved"));

            using (var control = new Button())
            using (var toolTip = new ToolTip())
            {
                var node = new SchemeNode(de, toolTip);
                string text = TooltipManager.GetTooltipManager(db.Paths).ConstructToolTip(node, control);

                // The name joins the group label and field label with ':'. Errors and warnings are
                // each counted, then numbered from 1 on indented lines.
                Assert.Equal("Name: Comments:Comment text\nHelp: Text of the comment.\n(2) Errors:\n    #1. Too long\n    #2. Empty line\n(1) Warnings:\n    #1. Not saved", text);
                // The composed text is also assigned to the ToolTip for the control.
                Assert.Equal(text, toolTip.GetToolTip(control));

                // A technical requirement is named after its value; a model field after the
                // database field it is stored in.
                DataElement requirement = dop.AddDataElement(new Key(7, 5, 0, 200001, 100012));
                dop.SetAssociatedValue(requirement, de);
                // Appending "\n" lets StartsWith match the empty Help line even when it is the
                // last line of the text.
                Assert.StartsWith("Name: Comments:Comment text\nHelp: \n", TooltipManager.GetTooltipManager(db.Paths).ConstructToolTip(new SchemeNode(requirement, null), control) + "\n");
                // Group 200004 of operation 22 is seeded with field 100196, not 100829. The label
                // 'Charge basis' therefore comes from the field that 100829 is stored in.
                DataElement modelField = new DataOperation(22, 1, 1, db.Paths).AddDataElement(new Key(1, 22, 0, 200004, 100829));
                Assert.StartsWith("Name: Charge basis\n", TooltipManager.GetTooltipManager(db.Paths).ConstructToolTip(new SchemeNode(modelField, null), control));

                // Without a control (or an element) the node's text stays as it is.
                node.ToolTipText = "kept";
                Assert.Equal("kept", TooltipManager.GetTooltipManager(db.Paths).ConstructToolTip(node, null));
                Assert.Equal("kept", TooltipManager.GetTooltipManager(db.Paths).ConstructToolTip(new SchemeNode(null, toolTip) { ToolTipText = "kept" }, control));
            }
        }
    }
}
