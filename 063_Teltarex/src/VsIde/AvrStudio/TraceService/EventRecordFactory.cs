/*
 * Turns a list of raw trace packets into typed event records. Each packet that is a string-keyed
 * dictionary has its common fields read through tolerant lookups that fall back to defaults, and
 * its type value then picks which record class is built and which extra fields are filled. Packets
 * of any other shape are skipped, so the result can hold fewer records than the input. Hex text
 * inside packets becomes a byte collection through a helper that yields an empty list on bad
 * input.
 */
using ObvaFen.Services;
using ObvaFen.Services.Impl.TraceService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teltarex.VsIde.AvrStudio.TraceService
{
    /// <summary>
    /// Factory to create event records.
    /// </summary>
    public class EventRecordFactory
    {
        /// <summary>
        /// Create event record from raw packets.
        /// </summary>
        /// <param name="packets"></param>
        /// <returns></returns>
        public static ICollection<IEventRecord> CreateEventRecord(List<object> packets)
        {
            List<IEventRecord> resultCollection = new List<IEventRecord>();
            // A null packet list gives an empty collection rather than null, so callers can always
            // enumerate the result.
            if (packets == null)
            {
                return resultCollection;
            }

            foreach (var record in packets)
            {
                // Any entry that is not a Dictionary<string, object> becomes null here and is
                // dropped without an error.
                Dictionary<string, object> recordAsDictionary = record as Dictionary<string, object>;

                if (recordAsDictionary != null)
                {
                    // The type is read as a ulong and then cast through int to the enum; a missing
                    // or unparseable value becomes Unspecified and lands in the default branch as
                    // a plain base record.
                    EventRecordType recordType = (EventRecordType)(int)GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Type, (ulong)EventRecordType.Unspecified);
                    uint index = (uint)GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Index, (ulong)0);
                    ulong cycle = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Cycle, (ulong)0);
                    ulong pc = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.ProgramCounter, (ulong)0);
                    ulong timeOffset = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.TimeOffset, (ulong)0);
                    // The branch and exception fields are read for every packet, but only the
                    // NonSequentialPc branch uses them.
                    ulong branchAddress = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.BranchToAddress, (ulong)0);
                    bool isExceptionRecord = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.IsException, (bool)false);
                    ulong exceptionReturn = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.ExceptionReturn, (ulong)0);

                    switch (recordType)
                    {
                        case EventRecordType.Data:
                            // Missing data fields fall back to an empty Id, zero address and size,
                            // and an empty DataValue decoded from "".
                            var dataTraceEventRecord = new DataTraceEventRecord(index, cycle, pc, timeOffset, recordType)
                            {
                                Id = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.BreakpointID, ""),
                                Address = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Address, (ulong)0),
                                Size = GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Size, (ulong)0),
                                DataValue = ConvertStringToByteArray(GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.DataValue, ""))
                            };

                            resultCollection.Add(dataTraceEventRecord);
                            break;

                        case EventRecordType.Instrumentation:
                            // A missing category falls back to Unknown, and a missing packet
                            // decodes to an empty byte collection.
                            var itmEventRecord = new ITMEventRecord(index, cycle, pc, timeOffset, recordType)
                            {
                                Category = (ITMEventRecordCategory)GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Category, (ulong)ITMEventRecordCategory.Unknown),
                                Packet = ConvertStringToByteArray(GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Packet, ""))
                            };

                            resultCollection.Add(itmEventRecord);
                            break;

                        case EventRecordType.IndirectDataRead:
                            var dataAsByteArray = ConvertStringToByteArray(GetVariableFromDictionaryOrReturnDefault(recordAsDictionary, TraceServiceConstants.Message, ""));

                            IEventRecord idrEventRecord;
                            // Only a message that decodes to exactly one byte gives an IDR record.
                            // For example, "1F" gives the byte 0x1F, while "1F20" (two bytes), an
                            // empty string or bad hex all fall back to a base record with no
                            // message.
                            if (dataAsByteArray.Count() == 1)
                            {
                                idrEventRecord = new IDREventRecord(index, cycle, pc, timeOffset, recordType)
                                {
                                    Message = dataAsByteArray.ElementAt(0)
                                };
                            }
                            else
                            {
                                idrEventRecord = new EventRecordBase(index, cycle, pc, timeOffset, recordType);
                            }

                            resultCollection.Add(idrEventRecord);
                            break;

                        case EventRecordType.NonSequentialPc:
                            var nonSeqPCEventRecord = new NonSeqPCChangeEventRecord(index, cycle, pc, timeOffset, recordType)
                            {
                                BranchToAddress = branchAddress,
                                IsExceptionRecord = isExceptionRecord,
                                ExceptionReturn = exceptionReturn
                            };

                            resultCollection.Add(nonSeqPCEventRecord);
                            break;

                        default:
                            var eventRecordBase = new EventRecordBase(index, cycle, pc, timeOffset, recordType);
                            resultCollection.Add(eventRecordBase);
                            break;
                    }
                }
            }

            return resultCollection;
        }

        private static ICollection<byte> ConvertStringToByteArray(string hex)
        {
            try
            {
                // Each even index that has a following character starts a two-character hex pair,
                // so a trailing odd character is ignored. For example, "ABC" keeps only index 0
                // and yields [0xAB]. A pair that is not hex throws, and the whole result becomes
                // an empty list rather than a partial one.
                return Enumerable.Range(0, hex.Length)
                     .Where<int>(x => (x % 2 == 0) && x + 1 < hex.Length)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
            }
            catch (Exception)
            {
                return new List<byte>();
            }
        }

        private static ulong GetVariableFromDictionaryOrReturnDefault(Dictionary<string, object> dictionary, string variableName, ulong defaultValue)
        {
            try
            {
                // A missing key and a stored null are treated alike and both give the default.
                var variableValue = dictionary.ContainsKey(variableName) ? dictionary[variableName] : null;
                if (variableValue == null)
                {
                    return defaultValue;
                }

                // The value is parsed from its string form, so a boxed int 5 becomes "5" and then
                // 5. Negative numbers or non-numeric text throw and are turned into the default by
                // the catch below.
                return Convert.ToUInt64(variableValue.ToString());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static string GetVariableFromDictionaryOrReturnDefault(Dictionary<string, object> dictionary, string variableName, string defaultValue)
        {
            try
            {
                var variableValue = dictionary.ContainsKey(variableName) ? dictionary[variableName] : null;

                // Any non-null value is returned through ToString, whatever its runtime type.
                return variableValue == null ? defaultValue : variableValue.ToString();
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        private static bool GetVariableFromDictionaryOrReturnDefault(Dictionary<string, object> dictionary, string variableName, bool defaultValue)
        {
            try
            {
                var variableValue = dictionary.ContainsKey(variableName) ? dictionary[variableName] : null;

                if (variableValue == null)
                {
                    return defaultValue;
                }

                // Only a value that converts to the byte 1 counts as true, so a boxed true or 1
                // gives true, while 0 or 2 give false. Text such as "true", or a number above 255,
                // throws and falls back to the default.
                return Convert.ToByte(variableValue) == 1 ? true : false;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
