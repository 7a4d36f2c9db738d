//+===========================================================================
// FILE DESCRIPTION:  TransformationManager
//                    holds The database Xlat for classmodel to database
//                    transforms.
//===========================================================================+
namespace BelneLia.BatchPlus.DataAccessLayer
{
    using System;
    using System.Collections.Generic;
    using BelneLia.BatchPlus.Types;


    /// <summary>
    /// Holds a fixed table of transformation sets, built by the constructor, and answers lookups in
    /// both directions. GetDataElement maps a database key to one of an operation's data elements.
    /// When a set offers several candidates, it asks the database responder for a selection value
    /// or for which hint field exists. GetDatabaseID maps a UIID key back to the database key of
    /// the set that owns it. DBR must be assigned before GetDataElement meets a key that has a set
    /// with a selection or hint rule.
    /// </summary>
    public class TransformationManager
    {
        /// <summary>
        /// Sets indexed by the encoded value of their database key, one entry per set. Two sets
        /// whose database keys encode to the same UInt64 cannot both be registered. The sorted
        /// order is never relied on here; only keyed lookups are made.
        /// </summary>
        SortedDictionary<UInt64, TransformationSet> sdTransformationSetsByDatabaseID = new SortedDictionary<UInt64, TransformationSet>();
        /// <summary>
        /// Reverse index with one entry per transformation, each pointing back to its owning set. A
        /// set with three transformations therefore appears three times. Each UIID encoding may
        /// occur only once across all sets, because SortedDictionary.Add rejects a key that is
        /// already present.
        /// </summary>
        SortedDictionary<UInt64, TransformationSet> sdTransformationSetsByUIID = new SortedDictionary<UInt64, TransformationSet>();

        /// <summary>
        /// Exposed through DOP. GetDataElement takes its own DataOperation parameter with the same
        /// name, which hides this field inside that method, so the stored value plays no part in
        /// its lookups.
        /// </summary>
        private DataOperation dop;
        /// <summary>
        /// Responder that GetDataElement asks for selection values and for hint-field existence. It
        /// stays null until DBR is set. The paths that only read dictionaries (GetDatabaseID,
        /// GetTransformationSet and the direct-element fallback) do not touch it.
        /// </summary>
        private DatabaseResponder dbr;


        /// <summary>
        /// Scans the element's rows from 0 upward and returns the first row whose long value equals
        /// commentTypeID. A null element and a failed search both give 0, so a result of 0 cannot
        /// tell a match in row 0 from no match. The scan works by moving the element's RowIndex,
        /// which is left on the matching row, or on the last row when nothing matches. Example: row
        /// values 5, 7, 9 with commentTypeID 7 return 1 and leave RowIndex at 1; with commentTypeID
        /// 4 they return 0 and leave RowIndex at 2.
        /// </summary>
        public static int GetCommentRowIndex(DataElement commentTypeElement,
                                             int commentTypeID)
        {
            // A null element is answered as row 0 without touching any state.
            if (commentTypeElement == null)
                return 0;

            for (int rowNum = 0; rowNum < commentTypeElement.Count; rowNum++)
            {
                // GetValueLong reads whichever row RowIndex currently points at, so the index has
                // to be moved before each read. The int id is widened to long for the comparison,
                // so no value is truncated.
                commentTypeElement.RowIndex = rowNum;
                if (commentTypeElement.GetValueLong() == commentTypeID)
        {
                    // Returns at the first match, so a duplicate id in a later row is never
                    // reached and RowIndex stays on the earlier row.
                    return rowNum;
        }
            }

            // Reached on no match or on an empty element. With Count 0 the loop never runs and
            // RowIndex is not changed at all; otherwise it is left on the last row.
            return 0;
        }

        /// <summary>
        /// Registers a set in both indexes. SortedDictionary.Add throws ArgumentException on an
        /// existing key. Because the database-key entry is written first, a clash on a later UIID
        /// leaves the set in the first index and only the UIIDs before the clash in the second.
        /// Transformations must be added to the set before it is passed here, as the constructor
        /// does; any added to the set afterwards are not in the UIID index and cannot be found by
        /// GetDatabaseID.
        /// </summary>
        public void Add(TransformationSet tsAdding)
        {
            // add to source key search list
            sdTransformationSetsByDatabaseID.Add(tsAdding.DatabaseIDKey.EncodedKeySegmentType, tsAdding);

            // add to UIID key search list
            foreach (Transformation t in tsAdding.Transformations)
            {
                // each transformation set will have a list of transformations, each with a SourceKey
                // these Source keys should also be added to the same TransformationsSet
                sdTransformationSetsByUIID.Add(t.UIID.EncodedKeySegmentType, tsAdding);
            }
        }

        public DataOperation DOP
        {
            get { return dop; }
            set { dop = value; }
        }

        /// <summary>
        /// Must hold a non-null responder before GetDataElement is called for any key that has a
        /// transformation set, because both the selection branch and the hint branch call it.
        /// </summary>
        public DatabaseResponder DBR
        {
            get { return dbr; }
            set { dbr = value; }
        }

        /// <summary>
        /// Resolves a database key to a data element of the given operation in three tiers. First,
        /// if a set is registered for the key, one of its transformations is chosen, and the
        /// element stored under that transformation's UIID encoding is returned, or null when none
        /// qualifies. Second, the element stored under the key's own encoding is returned. Third,
        /// the miss is reported through ErrorReporter and null is returned. Only the third case
        /// reports; a set that finds no candidate returns null silently.
        /// </summary>
        public DataElement GetDataElement(DataOperation dop, Key kDatabaseID)
        {
            // A registered set takes priority. Once a set exists for this encoding, the direct
            // lookup further down is never tried, even when no transformation matches.
            if (sdTransformationSetsByDatabaseID.ContainsKey(kDatabaseID.EncodedKeySegmentType))
            {
                // Stays null unless some transformation qualifies in one of the branches below.
                DataElement deFound = null;
                TransformationSet ts = sdTransformationSetsByDatabaseID[kDatabaseID.EncodedKeySegmentType];

                // A set with a selection key chooses by the value stored in that field. A set
                // without one chooses by which hint field exists in the database.
                if (ts.SelectionIDKey != null)
                {
                    // the value of the selection field decides which transformation applies
                    ts.SelectionIDKey.SequenceNumber = kDatabaseID.SequenceNumber;
                    ts.SelectionIDKey.SubgroupIndex = kDatabaseID.SubgroupIndex;

                    // The string and integer branches differ only in how the value is read and
                    // compared. In both, the first transformation whose value matches and whose
                    // UIID is present in the operation's DataElements wins.
                    if (ts.IsSelectionStringBased)
                    {
                        // Read through the responder for this operation instance, using the
                        // selection key just updated above.
                        string sSelection = dbr.GetSelectionFieldValueString(dop.OperationsInstanceID, ts.SelectionIDKey);
                        foreach (Transformation t in ts.Transformations)
                        {
                            // String == is an exact, case-sensitive ordinal comparison, so a
                            // stored value that differs only in case or spacing selects nothing. A
                            // transformation with a matching value but whose UIID is absent from
                            // the operation is skipped, and the search goes on.
                            if (t.SelectionValueString == sSelection && dop.DataElements.ContainsKey(t.UIID.EncodedKeySegmentType))
                            {
                                // The element comes from the passed operation under the winning
                                // UIID's encoding. The break stops at the first qualifying
                                // transformation, so later ones with the same value are ignored.
                                deFound = dop.DataElements[t.UIID.EncodedKeySegmentType];
                                break;
                            }
                        }
                    }
                    else
                    {
                        int? nValue = dbr.GetSelectionFieldValueInteger(dop.OperationsInstanceID, ts.SelectionIDKey);
                        // A missing value becomes -1, which matches only a transformation whose
                        // integer selection is -1. None of the sets built in the constructor use
                        // -1, so for them a missing value leaves the result null. Example: reading
                        // 61 against a set with values 60, 61 and 62 picks the second
                        // transformation, provided its UIID is in the operation.
                        int nSelection = nValue.HasValue ? nValue.Value : -1;
                        foreach (Transformation t in ts.Transformations)
                        {
                            if (t.SelectionValueInteger == nSelection && dop.DataElements.ContainsKey(t.UIID.EncodedKeySegmentType))
                            {
                                // Same first-match rule as the string branch.
                                deFound = dop.DataElements[t.UIID.EncodedKeySegmentType];
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // the first hint field that exists in the database decides which transformation applies
                    foreach (Transformation t in ts.Transformations)
                    {
                        // Each transformation's hint key is also updated in place with the
                        // request's sequence number and subgroup index before the existence check.
                        // Transformations are tried in the order they were added, so that order is
                        // the priority: with two candidates whose hint fields both exist, the
                        // first wins. Every transformation in a set without a selection key needs
                        // a hint key for this to run.
                        t.HintFieldKey.SequenceNumber = kDatabaseID.SequenceNumber;
                        t.HintFieldKey.SubgroupIndex = kDatabaseID.SubgroupIndex;
                        // The responder is asked first, so a database call is made for each
                        // candidate up to the winner. The dictionary check is skipped by && only
                        // when the field does not exist.
                        if (dbr.DoesFieldExist(dop.OperationsInstanceID, t.HintFieldKey) && dop.DataElements.ContainsKey(t.UIID.EncodedKeySegmentType))
                        {
                            deFound = dop.DataElements[t.UIID.EncodedKeySegmentType];
                            break;
                        }
                    }
                }

                // Null here means the set exists but no transformation qualified. This case is not
                // reported.
                return deFound;
            }

            // A key without a set passes through unchanged: the element stored under the key's own
            // encoding is returned.
            if (dop.DataElements.ContainsKey(kDatabaseID.EncodedKeySegmentType))
            {
                return dop.DataElements[kDatabaseID.EncodedKeySegmentType];
            }

            // Reported only when there is neither a set nor a direct element. The message carries
            // the encoded number of the requested key.
            BelneLia.BatchPlus.ErrorReporter.ErrorReporter.ReportError("Transformation Manager", BelneLia.BatchPlus.ErrorReporter.ErrorLevel.Error,
                "Key was not found =" + kDatabaseID.EncodedKeySegmentType, false, true, true);
            return null;
        }

        /// <summary>
        /// Reverse lookup: finds the set owning a transformation whose UIID encodes like kUIIDArg
        /// and returns that set's DatabaseIDKey. All UIIDs of one set give the same database key,
        /// so several UIIDs can lead to one result. Only the argument's encoded value is used;
        /// nothing else from it is copied onto the returned key. An unknown UIID gives null without
        /// a report.
        /// </summary>
        public Key GetDatabaseID(Key kUIIDArg)
        {
            if (sdTransformationSetsByUIID.ContainsKey(kUIIDArg.EncodedKeySegmentType))
            {
                // Starting value that the lookup below replaces on success.
                Key kDatabaseID = new Key();
                try
                {
                    // Whatever the set's DatabaseIDKey returns is handed back as is; no new key is
                    // assembled here.
                    kDatabaseID = sdTransformationSetsByUIID[kUIIDArg.EncodedKeySegmentType].DatabaseIDKey;
                }
                catch (Exception ex)
                {
                    // An exception while reading the set's key is reported with the UIID encoding
                    // and the exception message, and null is returned in place of a key.
                    BelneLia.BatchPlus.ErrorReporter.ErrorReporter.ReportError("Transformation Manager", BelneLia.BatchPlus.ErrorReporter.ErrorLevel.Error,
                        "Transformation from" + kUIIDArg.EncodedKeySegmentType + " to Database key failed. " + ex.Message, false, true, true);
                    return null;
                }
                return kDatabaseID;
            }
            // UIID not registered: null, with no report.
            return null;
        }

        /// <summary>
        /// Looks up a set directly by an already-encoded database key passed as an int, so
        /// encodings above int.MaxValue cannot be reached this way. In the default unchecked
        /// context the cast to UInt64 wraps negative values. Example: 5 is looked up as 5, while -1
        /// becomes 18446744073709551615 and matches only a set whose key encodes to that. Returns
        /// null when no set is registered, without a report.
        /// </summary>
        public TransformationSet GetTransformationSet(int nDBIDKey)
        {
            if (sdTransformationSetsByDatabaseID.ContainsKey((UInt64)nDBIDKey))
            {
                return sdTransformationSetsByDatabaseID[(UInt64)nDBIDKey];
            }
            return null;
        }


        /// <summary>
        /// Builds the whole fixed table. Each set is created and filled with its transformations
        /// before Add is called, since Add indexes only the UIIDs present at that moment. The sets
        /// come in three shapes, matching the three branches of GetDataElement: a selection key
        /// with true uses string selection values, a selection key with false uses integer values,
        /// and a null selection key uses transformations that carry a second key, checked as a hint
        /// field. A duplicate encoding makes Add throw and stops construction.
        /// </summary>
        public TransformationManager()
        {
            // One variable is reused for every set. Each assignment creates a new set, so sets
            // already added keep their own transformations after ts moves on.
            TransformationSet ts = null;

            // Integer-selected set with a single transformation selecting 0. Only a stored value
            // of 0 selects it; any other reading, or a missing one turned into -1, yields null.
            ts = new TransformationSet(1, 200003, 0, 100407, 0, new Key(0, 1, 0, 200003, 100408), false);
            ts.Add(new Transformation(new Key(0, 1, 0, 200003, 100815), 0, null));
            Add(ts);


            // First of a run of string-selected sets that differ only in their first number, which
            // is repeated in every key of the block. Within each set, the two transformations are
            // chosen by the exact strings "Component" and "Vessel Amount".
            ts = new TransformationSet(22, 200004, 0, 100196, 1, new Key(3, 22, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 22, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 22, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(23, 200004, 0, 100196, 1, new Key(3, 23, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 23, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 23, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(4, 200004, 0, 100196, 1, new Key(3, 4, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 4, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 4, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(86, 200004, 0, 100196, 1, new Key(3, 86, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 86, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 86, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(14, 200004, 0, 100196, 1, new Key(3, 14, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 14, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(17, 200004, 0, 100196, 1, new Key(3, 17, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 17, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(25, 200004, 0, 100196, 1, new Key(3, 25, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 25, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 25, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(26, 200004, 0, 100196, 1, new Key(3, 26, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 26, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 26, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(15, 200004, 0, 100196, 1, new Key(3, 15, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 15, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 15, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(63, 200004, 0, 100196, 1, new Key(3, 63, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 63, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 63, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            // Each set in this run gets its own new selection Key instance. The in-place updates
            // that GetDataElement makes to one set's selection key therefore never reach another
            // set, even though the numbers look alike.
            ts = new TransformationSet(71, 200004, 0, 100196, 1, new Key(3, 71, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 71, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 71, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(53, 200004, 0, 100196, 1, new Key(3, 53, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 53, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 53, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(49, 200004, 0, 100196, 1, new Key(3, 49, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 49, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 49, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(73, 200004, 0, 100196, 1, new Key(3, 73, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 73, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 73, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(80, 200004, 0, 100196, 1, new Key(3, 80, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 80, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 80, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(64, 200004, 0, 100196, 1, new Key(3, 64, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 64, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 64, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(35, 200004, 0, 100196, 1, new Key(3, 35, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 35, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 35, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(32, 200004, 0, 100196, 1, new Key(3, 32, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 32, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 32, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(52, 200004, 0, 100196, 1, new Key(3, 52, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 52, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 52, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(82, 200004, 0, 100196, 1, new Key(3, 82, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 82, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 82, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            ts = new TransformationSet(90, 200004, 0, 100196, 1, new Key(3, 90, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 90, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 90, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            // Last of the string-selected run. Sets with 20 as their first number appear again
            // below in other shapes; each is accepted only if its database key and UIIDs encode
            // differently from every entry added before it.
            ts = new TransformationSet(20, 200004, 0, 100196, 1, new Key(3, 20, 0, 200004, 100197), true);
            ts.Add(new Transformation(new Key(1, 20, 0, 200004, 100829), "Component", null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200004, 100830), "Vessel Amount", null));
            Add(ts);

            // First of the hint-chosen sets: no selection key, and each transformation carries a
            // hint key. Example: if the field behind the first hint key exists and the first UIID
            // is in the operation, that element is returned and the second hint is never checked;
            // if the first field is missing, the second hint decides.
            ts = new TransformationSet(81, 200158, 300053, 100048, 1, null, false);
            ts.Add(new Transformation(new Key(1, 81, 300053, 200158, 100867), null, new Key(1, 81, 0, 200001, 100047)));
            ts.Add(new Transformation(new Key(1, 81, 300053, 200158, 100866), null, new Key(1, 81, 300053, 200158, 100048)));
            Add(ts);

            // The same two-candidate hint pattern for other first numbers. Each block repeats its
            // first number inside every key, including the hint keys.
            ts = new TransformationSet(20, 200158, 0, 100048, 1, null, false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100867), null, new Key(1, 20, 0, 200001, 100047)));
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100866), null, new Key(1, 20, 0, 200158, 100048)));
            Add(ts);

            ts = new TransformationSet(10, 200158, 0, 100048, 1, null, false);
            ts.Add(new Transformation(new Key(1, 10, 0, 200158, 100867), null, new Key(1, 10, 0, 200001, 100047)));
            ts.Add(new Transformation(new Key(1, 10, 0, 200158, 100866), null, new Key(1, 10, 0, 200158, 100048)));
            Add(ts);

            ts = new TransformationSet(21, 200158, 0, 100048, 1, null, false);
            ts.Add(new Transformation(new Key(1, 21, 0, 200158, 100867), null, new Key(1, 21, 0, 200001, 100047)));
            ts.Add(new Transformation(new Key(1, 21, 0, 200158, 100866), null, new Key(1, 21, 0, 200158, 100048)));
            Add(ts);

            // Integer-selected sets whose selection keys are built from identical numbers. The
            // three transformations are chosen by 60, 61 or 62; any other reading gives null.
            ts = new TransformationSet(20, 200158, 0, 100007, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100825), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100826), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100833), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200158, 0, 100008, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100834), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100835), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200158, 100836), 62, null));
            Add(ts);

            // Built with 3 as the fifth argument, and its transformation keys also start with 3,
            // while its selection key keeps 2. Every key's numbers are written out on their own
            // and are not taken from the set's arguments.
            ts = new TransformationSet(20, 200158, 0, 100182, 3, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100837), 60, null));
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100838), 61, null));
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100839), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200013, 0, 100172, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100840), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100841), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100842), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200013, 0, 100052, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100843), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100844), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100845), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200158, 0, 100178, 3, new Key(2, 20, 0, 200509, 100107), false);
            // Values are listed as 62, 60, 61 here. For integer selection the order does not
            // change the result, because at most one of several distinct values can equal the
            // reading.
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100846), 62, null));
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100847), 60, null));
            ts.Add(new Transformation(new Key(3, 20, 0, 200158, 100848), 61, null));
            Add(ts);

            ts = new TransformationSet(20, 200013, 0, 100175, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100849), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100850), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100851), 62, null));
            Add(ts);

            // Four candidates: a reading of 63 selects the fourth transformation. A set may carry
            // any number of transformations.
            ts = new TransformationSet(20, 200013, 0, 100013, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100852), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100853), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100854), 62, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100898), 63, null));
            Add(ts);

            ts = new TransformationSet(20, 200013, 0, 100075, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100855), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100856), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100857), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200013, 0, 100170, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100858), 60, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100859), 61, null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200013, 100860), 62, null));
            Add(ts);

            // Selection values need not form a sequence: 16, 63 and 62 here, then 16, 63, 62 and
            // 61 in the next set.
            ts = new TransformationSet(20, 200004, 300003, 100068, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100861), 16, null));
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100862), 63, null));
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100868), 62, null));
            Add(ts);

            ts = new TransformationSet(20, 200004, 300003, 100018, 1, new Key(2, 20, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100864), 16, null));
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100865), 63, null));
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100869), 62, null));
            ts.Add(new Transformation(new Key(1, 20, 300003, 200004, 100873), 61, null));
            Add(ts);

            // Two-candidate integer sets chosen by 11 or 65, repeated for several key numbers.
            ts = new TransformationSet(15, 200010, 0, 100070, 1, new Key(2, 15, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100877), 11, null));
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100878), 65, null));
            Add(ts);

            ts = new TransformationSet(15, 200010, 0, 100067, 1, new Key(2, 15, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100879), 11, null));
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100880), 65, null));
            Add(ts);

            ts = new TransformationSet(15, 200010, 0, 100066, 1, new Key(2, 15, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100881), 11, null));
            ts.Add(new Transformation(new Key(1, 15, 0, 200010, 100882), 65, null));
            Add(ts);

            // The transformation with the larger last key number is listed first. List order has
            // no effect on integer selection, since only an equal value can match.
            ts = new TransformationSet(15, 200033, 0, 100074, 1, new Key(2, 15, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 15, 0, 200033, 100884), 64, null));
            ts.Add(new Transformation(new Key(1, 15, 0, 200033, 100883), 65, null));
            Add(ts);

            // Hint-chosen blocks that differ only in their first and third numbers. Each
            // combination needs a distinct encoding for its database key and for both UIIDs, or
            // Add throws during construction.
            ts = new TransformationSet(47, 200004, 300001, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 47, 300001, 200004, 100886), null, new Key(1, 47, 300001, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 47, 300001, 200004, 100885), null, new Key(2, 47, 300001, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(47, 200004, 300002, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 47, 300002, 200004, 100886), null, new Key(1, 47, 300002, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 47, 300002, 200004, 100885), null, new Key(2, 47, 300002, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(47, 200004, 300087, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 47, 300087, 200004, 100886), null, new Key(1, 47, 300087, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 47, 300087, 200004, 100885), null, new Key(2, 47, 300087, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(47, 200004, 300013, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 47, 300013, 200004, 100886), null, new Key(1, 47, 300013, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 47, 300013, 200004, 100885), null, new Key(2, 47, 300013, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(78, 200004, 300001, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 78, 300001, 200004, 100886), null, new Key(1, 78, 300001, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 78, 300001, 200004, 100885), null, new Key(2, 78, 300001, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(78, 200004, 300002, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 78, 300002, 200004, 100886), null, new Key(1, 78, 300002, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 78, 300002, 200004, 100885), null, new Key(2, 78, 300002, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(78, 200004, 300087, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 78, 300087, 200004, 100886), null, new Key(1, 78, 300087, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 78, 300087, 200004, 100885), null, new Key(2, 78, 300087, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(78, 200004, 300013, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 78, 300013, 200004, 100886), null, new Key(1, 78, 300013, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 78, 300013, 200004, 100885), null, new Key(2, 78, 300013, 200004, 100019)));
            Add(ts);

            // The same two-key hint block repeated for many first numbers. Adding another one
            // means copying a block and changing that number in every key, hint keys included.
            ts = new TransformationSet(14, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 14, 0, 200004, 100886), null, new Key(1, 14, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 14, 0, 200004, 100885), null, new Key(2, 14, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(17, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 17, 0, 200004, 100886), null, new Key(1, 17, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 17, 0, 200004, 100885), null, new Key(2, 17, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(25, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 25, 0, 200004, 100886), null, new Key(1, 25, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 25, 0, 200004, 100885), null, new Key(2, 25, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(26, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 26, 0, 200004, 100886), null, new Key(1, 26, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 26, 0, 200004, 100885), null, new Key(2, 26, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(15, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 15, 0, 200004, 100886), null, new Key(1, 15, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 15, 0, 200004, 100885), null, new Key(2, 15, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(63, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 63, 0, 200004, 100886), null, new Key(1, 63, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 63, 0, 200004, 100885), null, new Key(2, 63, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(71, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 71, 0, 200004, 100886), null, new Key(1, 71, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 71, 0, 200004, 100885), null, new Key(2, 71, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(53, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 53, 0, 200004, 100886), null, new Key(1, 53, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 53, 0, 200004, 100885), null, new Key(2, 53, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(49, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 49, 0, 200004, 100886), null, new Key(1, 49, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 49, 0, 200004, 100885), null, new Key(2, 49, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(73, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 73, 0, 200004, 100886), null, new Key(1, 73, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 73, 0, 200004, 100885), null, new Key(2, 73, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(80, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 80, 0, 200004, 100886), null, new Key(1, 80, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 80, 0, 200004, 100885), null, new Key(2, 80, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(64, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 64, 0, 200004, 100886), null, new Key(1, 64, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 64, 0, 200004, 100885), null, new Key(2, 64, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(35, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 35, 0, 200004, 100886), null, new Key(1, 35, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 35, 0, 200004, 100885), null, new Key(2, 35, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(32, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 32, 0, 200004, 100886), null, new Key(1, 32, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 32, 0, 200004, 100885), null, new Key(2, 32, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(52, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 52, 0, 200004, 100886), null, new Key(1, 52, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 52, 0, 200004, 100885), null, new Key(2, 52, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(82, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 82, 0, 200004, 100886), null, new Key(1, 82, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 82, 0, 200004, 100885), null, new Key(2, 82, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(20, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 20, 0, 200004, 100886), null, new Key(1, 20, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 20, 0, 200004, 100885), null, new Key(2, 20, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(24, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 24, 0, 200004, 100886), null, new Key(1, 24, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 24, 0, 200004, 100885), null, new Key(2, 24, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(90, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 90, 0, 200004, 100886), null, new Key(1, 90, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 90, 0, 200004, 100885), null, new Key(2, 90, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(24, 200004, 300056, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 24, 300056, 200004, 100886), null, new Key(1, 24, 300056, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 24, 300056, 200004, 100885), null, new Key(2, 24, 300056, 200004, 100019)));
            Add(ts);

            // Integer-selected sets for other first numbers. Values such as 35, 33 and 36 recur
            // across sets, which is fine because values are only compared within one set.
            ts = new TransformationSet(52, 200029, 0, 100074, 1, new Key(2, 52, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 52, 0, 200029, 100883), 91, null));
            ts.Add(new Transformation(new Key(1, 52, 0, 200029, 100884), 92, null));
            Add(ts);

            ts = new TransformationSet(25, 200006, 0, 100074, 1, new Key(2, 25, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100883), 35, null));
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100884), 33, null));
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100887), 36, null));
            Add(ts);

            ts = new TransformationSet(26, 200006, 0, 100074, 1, new Key(2, 26, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100883), 35, null));
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100884), 33, null));
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100887), 36, null));
            Add(ts);

            ts = new TransformationSet(27, 200052, 0, 100074, 1, new Key(2, 27, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100883), 35, null));
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100884), 33, null));
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100887), 36, null));
            Add(ts);

            ts = new TransformationSet(32, 200014, 0, 100074, 1, new Key(2, 32, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100883), 95, null));
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100884), 94, null));
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100887), 89, null));
            Add(ts);

            ts = new TransformationSet(52, 200029, 0, 100076, 1, new Key(2, 52, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 52, 0, 200029, 100888), 91, null));
            ts.Add(new Transformation(new Key(1, 52, 0, 200029, 100889), 92, null));
            Add(ts);

            ts = new TransformationSet(25, 200006, 0, 100076, 1, new Key(2, 25, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100888), 35, null));
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100889), 33, null));
            ts.Add(new Transformation(new Key(1, 25, 0, 200006, 100890), 36, null));
            Add(ts);

            // Four-candidate sets. The 14 and 17 variants below share most values but differ in
            // one (93 against 97, 37 against 38), so each variant needs its own set.
            ts = new TransformationSet(17, 200029, 0, 100074, 1, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100883), 98, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100884), 93, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100887), 71, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100895), 37, null));
            Add(ts);

            ts = new TransformationSet(14, 200029, 0, 100074, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100883), 98, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100884), 97, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100887), 71, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100895), 38, null));
            Add(ts);

            ts = new TransformationSet(26, 200006, 0, 100076, 1, new Key(2, 26, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100888), 35, null));
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100889), 33, null));
            ts.Add(new Transformation(new Key(1, 26, 0, 200006, 100890), 36, null));
            Add(ts);

            ts = new TransformationSet(27, 200052, 0, 100076, 1, new Key(2, 27, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100888), 35, null));
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100889), 33, null));
            ts.Add(new Transformation(new Key(1, 27, 0, 200052, 100890), 36, null));
            Add(ts);

            ts = new TransformationSet(14, 200029, 0, 100076, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100888), 98, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100889), 97, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100890), 71, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200029, 100896), 38, null));
            Add(ts);

            ts = new TransformationSet(17, 200029, 0, 100076, 1, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100888), 98, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100889), 93, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100890), 71, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200029, 100896), 37, null));
            Add(ts);

            ts = new TransformationSet(32, 200014, 0, 100076, 1, new Key(2, 32, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100888), 95, null));
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100889), 94, null));
            ts.Add(new Transformation(new Key(1, 32, 0, 200014, 100890), 89, null));
            Add(ts);

            // Two-candidate variant of the sets above, built with 3 as the fifth argument.
            ts = new TransformationSet(32, 200014, 0, 100398, 3, new Key(2, 32, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 32, 0, 200014, 100891), 95, null));
            ts.Add(new Transformation(new Key(3, 32, 0, 200014, 100892), 94, null));
            Add(ts);

            // A hint-chosen set placed among integer-selected ones. A set's shape depends on
            // whether a selection key is passed, not on its position in this list.
            ts = new TransformationSet(32, 200014, 0, 100024, 2, null, false);
            ts.Add(new Transformation(new Key(2, 32, 0, 200014, 100893), null, new Key(1, 32, 0, 200014, 100076)));
            ts.Add(new Transformation(new Key(2, 32, 0, 200014, 100894), null, new Key(1, 32, 0, 200014, 100074)));
            Add(ts);

            // Integer-selected sets built with 2 as the fifth argument, chosen by 36 or 43.
            ts = new TransformationSet(26, 200006, 0, 100024, 2, new Key(2, 26, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 26, 0, 200006, 100893), 36, null));
            ts.Add(new Transformation(new Key(2, 26, 0, 200006, 100894), 43, null));
            Add(ts);

            ts = new TransformationSet(25, 200006, 0, 100024, 2, new Key(2, 25, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 25, 0, 200006, 100893), 36, null));
            ts.Add(new Transformation(new Key(2, 25, 0, 200006, 100894), 43, null));
            Add(ts);

            ts = new TransformationSet(27, 200052, 0, 100024, 2, new Key(2, 27, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 27, 0, 200052, 100893), 36, null));
            ts.Add(new Transformation(new Key(2, 27, 0, 200052, 100894), 43, null));
            Add(ts);

            // Hint-chosen sets whose hint keys start with 3, like their transformation keys.
            ts = new TransformationSet(17, 200091, 0, 100200, 3, null, false);
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100899), null, new Key(3, 17, 0, 200091, 100219)));
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100900), null, new Key(3, 17, 0, 200091, 100220)));
            Add(ts);

            ts = new TransformationSet(17, 200091, 0, 100218, 3, null, false);
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100906), null, new Key(3, 17, 0, 200091, 100219)));
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100907), null, new Key(3, 17, 0, 200091, 100220)));
            Add(ts);

            ts = new TransformationSet(14, 200091, 0, 100218, 3, null, false);
            ts.Add(new Transformation(new Key(3, 14, 0, 200091, 100906), null, new Key(3, 14, 0, 200091, 100219)));
            ts.Add(new Transformation(new Key(3, 14, 0, 200091, 100907), null, new Key(3, 14, 0, 200091, 100220)));
            Add(ts);

            // Run of integer-selected sets chosen by 70, 71 or 98, for the first numbers 14 and 17
            // over several key numbers.
            ts = new TransformationSet(17, 200091, 0, 100194, 3, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100913), 70, null));
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100914), 71, null));
            ts.Add(new Transformation(new Key(3, 17, 0, 200091, 100915), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200091, 0, 100201, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100919), 70, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100920), 71, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100921), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200091, 0, 100199, 3, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 14, 0, 200091, 100916), 70, null));
            ts.Add(new Transformation(new Key(3, 14, 0, 200091, 100917), 71, null));
            ts.Add(new Transformation(new Key(3, 14, 0, 200091, 100918), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200091, 0, 100224, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100922), 70, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100923), 71, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100924), 98, null));
            Add(ts);

            ts = new TransformationSet(17, 200091, 0, 100224, 1, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200091, 100922), 70, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200091, 100923), 71, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200091, 100924), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200088, 0, 100031, 2, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 14, 0, 200088, 100930), 70, null));
            ts.Add(new Transformation(new Key(2, 14, 0, 200088, 100931), 71, null));
            ts.Add(new Transformation(new Key(2, 14, 0, 200088, 100932), 98, null));
            Add(ts);

            ts = new TransformationSet(17, 200088, 0, 100031, 2, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 17, 0, 200088, 100930), 70, null));
            ts.Add(new Transformation(new Key(2, 17, 0, 200088, 100931), 71, null));
            ts.Add(new Transformation(new Key(2, 17, 0, 200088, 100932), 98, null));
            Add(ts);

            ts = new TransformationSet(17, 200088, 0, 100193, 1, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200088, 100933), 70, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200088, 100934), 71, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200088, 100935), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200088, 0, 100193, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200088, 100933), 70, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200088, 100934), 71, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200088, 100935), 98, null));
            Add(ts);

            ts = new TransformationSet(14, 200088, 0, 100099, 3, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 14, 0, 200088, 100936), 70, null));
            ts.Add(new Transformation(new Key(3, 14, 0, 200088, 100937), 71, null));
            ts.Add(new Transformation(new Key(3, 14, 0, 200088, 100938), 98, null));
            Add(ts);

            ts = new TransformationSet(17, 200088, 0, 100099, 3, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 17, 0, 200088, 100936), 70, null));
            ts.Add(new Transformation(new Key(3, 17, 0, 200088, 100937), 71, null));
            ts.Add(new Transformation(new Key(3, 17, 0, 200088, 100938), 98, null));
            Add(ts);

            // Hint-chosen sets whose hint keys start with 3 while their transformation keys start
            // with 1. Only the sequence number and subgroup index of a hint key are overwritten at
            // lookup; all other parts stay as written.
            ts = new TransformationSet(17, 200091, 0, 100213, 1, null, false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200091, 100928), null, new Key(3, 17, 0, 200091, 100065)));
            ts.Add(new Transformation(new Key(1, 17, 0, 200091, 100929), null, new Key(3, 17, 0, 200091, 100220)));
            Add(ts);

            ts = new TransformationSet(14, 200091, 0, 100213, 1, null, false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100928), null, new Key(3, 14, 0, 200091, 100065)));
            ts.Add(new Transformation(new Key(1, 14, 0, 200091, 100929), null, new Key(3, 14, 0, 200091, 100220)));
            Add(ts);

            // Two-candidate integer sets in which the 17 and 14 variants differ in their second
            // value (93 against 97).
            ts = new TransformationSet(17, 200056, 0, 100023, 2, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 17, 0, 200056, 100939), 98, null));
            ts.Add(new Transformation(new Key(2, 17, 0, 200056, 100940), 93, null));
            Add(ts);

            ts = new TransformationSet(14, 200056, 0, 100023, 2, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(2, 14, 0, 200056, 100939), 98, null));
            ts.Add(new Transformation(new Key(2, 14, 0, 200056, 100940), 97, null));
            Add(ts);

            ts = new TransformationSet(17, 200056, 0, 100114, 3, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 17, 0, 200056, 100941), 98, null));
            ts.Add(new Transformation(new Key(3, 17, 0, 200056, 100942), 93, null));
            Add(ts);

            ts = new TransformationSet(14, 200056, 0, 100114, 3, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(3, 14, 0, 200056, 100941), 98, null));
            ts.Add(new Transformation(new Key(3, 14, 0, 200056, 100942), 97, null));
            Add(ts);

            ts = new TransformationSet(17, 200056, 0, 100113, 1, new Key(2, 17, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200056, 100943), 98, null));
            ts.Add(new Transformation(new Key(1, 17, 0, 200056, 100944), 93, null));
            Add(ts);

            ts = new TransformationSet(14, 200056, 0, 100113, 1, new Key(2, 14, 0, 200509, 100107), false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200056, 100943), 98, null));
            ts.Add(new Transformation(new Key(1, 14, 0, 200056, 100944), 97, null));
            Add(ts);

            // Both hint keys differ from the set's own keys in their fourth number. The existence
            // check uses the hint keys exactly as written, apart from the two parts copied from
            // the request.
            ts = new TransformationSet(14, 200031, 0, 100046, 1, null, false);
            ts.Add(new Transformation(new Key(1, 14, 0, 200031, 100946), null, new Key(1, 14, 0, 200017, 100221)));
            ts.Add(new Transformation(new Key(1, 14, 0, 200031, 100945), null, new Key(1, 14, 0, 200039, 100094)));
            Add(ts);

            // Run of hint-chosen sets that all check the same two hint keys, with only the set and
            // UIID keys changing. The same two database fields therefore decide the choice for
            // each of these sets.
            ts = new TransformationSet(45, 200009, 0, 100134, 2, null, false);
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100954), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100955), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100005, 2, null, false);
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100956), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100957), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100061, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100958), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100959), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200158, 0, 100049, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200158, 100960), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200158, 100961), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200158, 0, 100048, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200158, 100866), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200158, 100867), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100033, 3, null, false);
            ts.Add(new Transformation(new Key(3, 45, 0, 200009, 100962), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(3, 45, 0, 200009, 100963), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100091, 3, null, false);
            ts.Add(new Transformation(new Key(3, 45, 0, 200009, 100964), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(3, 45, 0, 200009, 100965), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100092, 2, null, false);
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100966), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100967), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100054, 2, null, false);
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100968), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100969), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100078, 2, null, false);
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100970), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(2, 45, 0, 200009, 100971), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100068, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100861), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100862), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100018, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100864), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100865), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            ts = new TransformationSet(45, 200009, 0, 100004, 1, null, false);
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100972), null, new Key(1, 45, 0, 200024, 100019)));
            ts.Add(new Transformation(new Key(1, 45, 0, 200009, 100973), null, new Key(1, 45, 0, 200024, 100069)));
            Add(ts);

            // Hint-chosen pair for the first numbers 22 and 23, differing in nothing else.
            ts = new TransformationSet(22, 200045, 0, 100094, 2, null, false);
            ts.Add(new Transformation(new Key(2, 22, 0, 200045, 100979), null, new Key(2, 22, 0, 200045, 100019)));
            ts.Add(new Transformation(new Key(2, 22, 0, 200045, 100980), null, new Key(2, 22, 0, 200045, 100094)));
            Add(ts);

            ts = new TransformationSet(23, 200045, 0, 100094, 2, null, false);
            ts.Add(new Transformation(new Key(2, 23, 0, 200045, 100979), null, new Key(2, 23, 0, 200045, 100019)));
            ts.Add(new Transformation(new Key(2, 23, 0, 200045, 100980), null, new Key(2, 23, 0, 200045, 100094)));
            Add(ts);

            // From here the hint blocks give the first hint key 2 as its first number, where the
            // earlier blocks of this shape use 1.
            ts = new TransformationSet(2, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 2, 0, 200004, 100886), null, new Key(2, 2, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 2, 0, 200004, 100885), null, new Key(2, 2, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(87, 200004, 300064, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 87, 300064, 200004, 100886), null, new Key(2, 87, 300064, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 87, 300064, 200004, 100885), null, new Key(2, 87, 300064, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(87, 200004, 300065, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 87, 300065, 200004, 100886), null, new Key(2, 87, 300065, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 87, 300065, 200004, 100885), null, new Key(2, 87, 300065, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(87, 200004, 300066, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 87, 300066, 200004, 100886), null, new Key(2, 87, 300066, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 87, 300066, 200004, 100885), null, new Key(2, 87, 300066, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(87, 200004, 300067, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 87, 300067, 200004, 100886), null, new Key(2, 87, 300067, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 87, 300067, 200004, 100885), null, new Key(2, 87, 300067, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(87, 200004, 300068, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 87, 300068, 200004, 100886), null, new Key(2, 87, 300068, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 87, 300068, 200004, 100885), null, new Key(2, 87, 300068, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(46, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 46, 0, 200004, 100886), null, new Key(2, 46, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 46, 0, 200004, 100885), null, new Key(2, 46, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(22, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 22, 0, 200004, 100886), null, new Key(2, 22, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 22, 0, 200004, 100885), null, new Key(2, 22, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(23, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 23, 0, 200004, 100886), null, new Key(2, 23, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 23, 0, 200004, 100885), null, new Key(2, 23, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(17, 200017, 0, 100062, 1, null, false);
            // The transformation with the larger last key number is listed first. For hint sets
            // this order is the priority, so swapping these lines changes which element wins when
            // both fields exist.
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100984), null, new Key(1, 17, 0, 200017, 100045)));
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100983), null, new Key(2, 17, 0, 200017, 100094)));
            Add(ts);

            ts = new TransformationSet(17, 200017, 0, 100203, 1, null, false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100986), null, new Key(1, 17, 0, 200017, 100045)));
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100985), null, new Key(2, 17, 0, 200017, 100094)));
            Add(ts);

            ts = new TransformationSet(17, 200017, 0, 100202, 1, null, false);
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100988), null, new Key(1, 17, 0, 200017, 100045)));
            ts.Add(new Transformation(new Key(1, 17, 0, 200017, 100987), null, new Key(2, 17, 0, 200017, 100094)));
            Add(ts);

            // String-selected sets chosen by "Solid" or "Liquid", repeated for several first
            // numbers and two fourth arguments.
            ts = new TransformationSet(10, 200001, 0, 100041, 2, new Key(3, 10, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(2, 10, 0, 200001, 100925), "Solid", null));
            ts.Add(new Transformation(new Key(2, 10, 0, 200001, 100926), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(20, 200001, 0, 100041, 2, new Key(3, 20, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(2, 20, 0, 200001, 100925), "Solid", null));
            ts.Add(new Transformation(new Key(2, 20, 0, 200001, 100926), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(21, 200001, 0, 100041, 2, new Key(3, 21, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(2, 21, 0, 200001, 100925), "Solid", null));
            ts.Add(new Transformation(new Key(2, 21, 0, 200001, 100926), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(81, 200001, 0, 100041, 2, new Key(3, 81, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(2, 81, 0, 200001, 100925), "Solid", null));
            ts.Add(new Transformation(new Key(2, 81, 0, 200001, 100926), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(10, 200001, 0, 100047, 1, new Key(3, 10, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(1, 10, 0, 200001, 100989), "Solid", null));
            ts.Add(new Transformation(new Key(1, 10, 0, 200001, 100990), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(20, 200001, 0, 100047, 1, new Key(3, 20, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(1, 20, 0, 200001, 100989), "Solid", null));
            ts.Add(new Transformation(new Key(1, 20, 0, 200001, 100990), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(21, 200001, 0, 100047, 1, new Key(3, 21, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(1, 21, 0, 200001, 100989), "Solid", null));
            ts.Add(new Transformation(new Key(1, 21, 0, 200001, 100990), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(81, 200001, 0, 100047, 1, new Key(3, 81, 0, 200001, 100050), true);
            ts.Add(new Transformation(new Key(1, 81, 0, 200001, 100989), "Solid", null));
            ts.Add(new Transformation(new Key(1, 81, 0, 200001, 100990), "Liquid", null));
            Add(ts);

            ts = new TransformationSet(50, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 50, 0, 200004, 100886), null, new Key(2, 50, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 50, 0, 200004, 100885), null, new Key(2, 50, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(62, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 62, 0, 200004, 100886), null, new Key(2, 62, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 62, 0, 200004, 100885), null, new Key(2, 62, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(81, 200004, 300056, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 81, 300056, 200004, 100886), null, new Key(2, 81, 300056, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 81, 300056, 200004, 100885), null, new Key(2, 81, 300056, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(88, 200004, 300073, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 88, 300073, 200004, 100886), null, new Key(2, 88, 300073, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 88, 300073, 200004, 100885), null, new Key(2, 88, 300073, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(37, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 37, 0, 200004, 100886), null, new Key(2, 37, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 37, 0, 200004, 100885), null, new Key(2, 37, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(79, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 79, 0, 200004, 100886), null, new Key(2, 79, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 79, 0, 200004, 100885), null, new Key(2, 79, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(40, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 40, 0, 200004, 100886), null, new Key(2, 40, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 40, 0, 200004, 100885), null, new Key(2, 40, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(54, 200065, 0, 100094, 2, new Key(3, 54, 0, 200065, 100149), true);
            // String values are compared verbatim, so a stored value must contain the hyphen in
            // "Bead-Mill" exactly.
            ts.Add(new Transformation(new Key(2, 54, 0, 200065, 100979), "Homogenizer", null));
            ts.Add(new Transformation(new Key(2, 54, 0, 200065, 100980), "Bead-Mill", null));
            Add(ts);

            ts = new TransformationSet(44, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 44, 0, 200004, 100886), null, new Key(2, 44, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 44, 0, 200004, 100885), null, new Key(2, 44, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(11, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 11, 0, 200004, 100886), null, new Key(2, 11, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 11, 0, 200004, 100885), null, new Key(2, 11, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(13, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 13, 0, 200004, 100886), null, new Key(2, 13, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 13, 0, 200004, 100885), null, new Key(2, 13, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(38, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 38, 0, 200004, 100886), null, new Key(2, 38, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 38, 0, 200004, 100885), null, new Key(2, 38, 0, 200004, 100019)));
            Add(ts);

            // The first candidate's hint key starts with 1 and the second's with 3. Since the
            // first candidate is tried first, its field takes priority whenever both fields exist.
            ts = new TransformationSet(56, 200001, 0, 100099, 3, null, false);
            ts.Add(new Transformation(new Key(3, 56, 0, 200001, 100936), null, new Key(1, 56, 0, 200001, 100407)));
            ts.Add(new Transformation(new Key(3, 56, 0, 200001, 100937), null, new Key(3, 56, 0, 200001, 100099)));
            Add(ts);

            ts = new TransformationSet(57, 200001, 0, 100099, 3, null, false);
            ts.Add(new Transformation(new Key(3, 57, 0, 200001, 100936), null, new Key(1, 57, 0, 200001, 100407)));
            ts.Add(new Transformation(new Key(3, 57, 0, 200001, 100937), null, new Key(3, 57, 0, 200001, 100099)));
            Add(ts);

            ts = new TransformationSet(55, 200001, 0, 100099, 3, null, false);
            ts.Add(new Transformation(new Key(3, 55, 0, 200001, 100936), null, new Key(1, 55, 0, 200001, 100407)));
            ts.Add(new Transformation(new Key(3, 55, 0, 200001, 100937), null, new Key(3, 55, 0, 200001, 100099)));
            Add(ts);

            ts = new TransformationSet(55, 200004, 300029, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 55, 300029, 200004, 100886), null, new Key(2, 55, 300029, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 55, 300029, 200004, 100885), null, new Key(2, 55, 300029, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(43, 200004, 0, 100019, 2, null, false);
            ts.Add(new Transformation(new Key(2, 43, 0, 200004, 100886), null, new Key(2, 43, 0, 200004, 100041)));
            ts.Add(new Transformation(new Key(2, 43, 0, 200004, 100885), null, new Key(2, 43, 0, 200004, 100019)));
            Add(ts);

            ts = new TransformationSet(59, 200001, 0, 100099, 3, null, false);
            ts.Add(new Transformation(new Key(3, 59, 0, 200001, 100936), null, new Key(1, 59, 0, 200001, 100407)));
            ts.Add(new Transformation(new Key(3, 59, 0, 200001, 100937), null, new Key(3, 59, 0, 200001, 100099)));
            Add(ts);

            // String-selected set with two multi-word values; a stored value must match one of
            // them character for character to select anything.
            ts = new TransformationSet(74, 200108, 0, 100213, 1, new Key(3, 74, 0, 200108, 100331), true);
            ts.Add(new Transformation(new Key(1, 74, 0, 200108, 100928), "Fluid Bed Coating", null));
            ts.Add(new Transformation(new Key(1, 74, 0, 200108, 100929), "Pan Coating", null));
            Add(ts);

            // Integer selection with six-digit values. The reading arrives as int?, and these
            // values fit in int, so they can be matched exactly.
            ts = new TransformationSet(91, 200157, 0, 100416, 1, new Key(2, 91, 0, 200157, 100415), false);
            ts.Add(new Transformation(new Key(1, 91, 0, 200157, 100798), 527869, null));
            ts.Add(new Transformation(new Key(1, 91, 0, 200157, 100795), 527870, null));
            Add(ts);

            // This set and its neighbours share their first four arguments and differ only in the
            // fifth (1, 3 and 2). Add accepts all three only if that argument changes each
            // database key's encoding.
            ts = new TransformationSet(91, 200157, 0, 100416, 3, new Key(2, 91, 0, 200157, 100415), false);
            ts.Add(new Transformation(new Key(3, 91, 0, 200157, 100799), 292919, null));
            ts.Add(new Transformation(new Key(3, 91, 0, 200157, 100796), 658524, null));
            Add(ts);

            // A set may hold a single candidate; any other reading leaves the result null.
            ts = new TransformationSet(91, 200157, 0, 100416, 2, new Key(2, 91, 0, 200157, 100415), false);
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100797), 658523, null));
            Add(ts);

            // The largest set here, with five integer candidates. Its values recur from the three
            // sets above, which is allowed because each set compares a reading only against its
            // own list.
            ts = new TransformationSet(91, 200157, 0, 100415, 2, new Key(2, 91, 0, 200157, 100415), false);
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100794), 292919, null));
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100793), 527869, null));
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100792), 658523, null));
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100791), 658524, null));
            ts.Add(new Transformation(new Key(2, 91, 0, 200157, 100790), 527870, null));
            // Added last. After the constructor returns, the table changes only through further
            // calls to Add.
            Add(ts);
        }
    }
}
