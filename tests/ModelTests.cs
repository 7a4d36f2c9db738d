/*
 * Model-level tests covering key encoding and decoding, rows and pages of data elements inside a
 * DataOperation, and the TransformationManager lookups between model keys and database keys. Each
 * test builds its own DataOperation and elements from scratch.
 */
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;
using Xunit;

namespace BackEnd.Tests
{
    public class ModelTests
    {
        [Fact]
        public void KeyEncodingsAgreeWithTheLiteralsAndDecodeBack()
        {
            // 880040008852 is the literal EmissionManager uses for a user-defined equipment ID.
            Key key = new Key("LONG", 88, 0, 200004, 100885);
            Assert.Equal(880040008852UL, key.EncodedKey);
            // The string constructor takes type, operation type, group index, group type and data
            // element type, as the decoded order below shows. Before sequence and subgroup are
            // set, both encodings give the same value.
            Assert.Equal(880040008852UL, key.EncodedKeySegmentType);

            key.SequenceNumber = 3;
            key.SubgroupIndex = 2;
            // Setting sequence number and subgroup index leaves the segment-type encoding
            // unchanged, so those two fields are not part of it. EncodedKey does carry them, as
            // the decode shows.
            Assert.Equal(880040008852UL, key.EncodedKeySegmentType);
            Key decoded = new Key(key.EncodedKey);
            Assert.Equal(new[] { 88, 200004, 0, 100885, 3, 2 },
                new[] { decoded.OperationTypeID, decoded.GroupTypeID, decoded.GroupIndex, decoded.DataElementTypeID, decoded.SequenceNumber, decoded.SubgroupIndex });
            Assert.Equal("long", decoded.Type);
            // In the all-integer constructor the third argument is the group index.
            Assert.Equal(300075, new Key(1, 74, 300075, 200108, 100213).GroupIndex);
        }

        [Fact]
        public void RowsAndPagesMoveTheCurrentCell()
        {
            DataOperation dop = new DataOperation(22, 1, 1, new ABPDProjectNamesLocations());
            DataElement first = dop.AddColumnElement(new Key("long", 22, 0, 200005, 100041), null);
            DataElement second = dop.AddColumnElement(new Key("double", 22, 0, 200005, 100004), first);
            first.Add();
            first.Add();
            // second was created with first as its second argument, and rows added through first
            // are counted in second as well.
            Assert.Equal(2, second.Count);
            first.RowIndex = 1;
            first.SetValue(7L);
            first.RowIndex = 0;
            // Values are held per row: row 0 was never set, so it has no data, while row 1 keeps
            // 7.
            Assert.False(first.HasData);
            first.RowIndex = 1;
            Assert.Equal(7L, first.GetValueLong());

            DataElement controller = dop.AddPageController(new Key("long", 22, 0, 200026, 100094), 5);
            DataElement paged = dop.AddPagedElement(new Key("string", 22, 0, 200026, 100307), controller, false);
            controller.PageAppend();
            controller.PageAppend();
            PageManager pages = controller.PageManager;
            Assert.Equal(2, pages.PageCount);
            pages.PageIndex = 1;
            paged.Value = "second";
            // PushIndexes saves the current page index, 1, so PopIndexes can restore it after a
            // visit to page 0, where the paged element holds nothing.
            pages.PushIndexes();
            pages.PageIndex = 0;
            Assert.Null(paged.Value);
            pages.PopIndexes();
            Assert.Equal("second", paged.Value);
        }

        [Fact]
        public void TransformationsTranslateBetweenDatabaseAndModelKeys()
        {
            TransformationManager tm = new TransformationManager();
            // Both model fields of the string-selected set of operation 22 map to its database field.
            Key databaseKey = tm.GetDatabaseID(new Key(1, 22, 0, 200004, 100830));
            Assert.Equal(new Key(1, 22, 0, 200004, 100196).EncodedKey, databaseKey.EncodedKey);
            // A model key with no mapping gives null rather than a database key.
            Assert.Null(tm.GetDatabaseID(new Key(1, 22, 0, 200004, 100098)));

            // A database key with no set finds the model element under the same key.
            DataOperation dop = new DataOperation(22, 1, 1, new ABPDProjectNamesLocations());
            DataElement de = dop.AddDataElement(new Key("double", 22, 0, 200004, 100098));
            Assert.Same(de, tm.GetDataElement(dop, new Key("double", 22, 0, 200004, 100098)));
            Assert.Null(tm.GetDataElement(dop, new Key("double", 22, 0, 200004, 100099)));
        }

        [Fact]
        public void CommentRowIndexIsTheRowOfTheCommentType()
        {
            DataOperation dop = new DataOperation(22, 1, 1, new ABPDProjectNamesLocations());
            DataElement types = dop.AddColumnElement(new Key("long", 22, 0, 200006, 100050), null);
            foreach (long type in new[] { 4L, 9L })
            {
                types.Add();
                // Add appends an empty row, and moving to Count - 1 makes SetValue write that new
                // row, so rows 0 and 1 hold 4 and 9.
                types.RowIndex = types.Count - 1;
                types.SetValue(type);
            }
            Assert.Equal(1, TransformationManager.GetCommentRowIndex(types, 9));
            // Type 9 sits in row 1; type 5 is in no row, and the result falls back to 0.
            Assert.Equal(0, TransformationManager.GetCommentRowIndex(types, 5));
        }
    }
}
