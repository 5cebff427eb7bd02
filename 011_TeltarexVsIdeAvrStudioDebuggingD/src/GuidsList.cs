/*
 * Holds the identifiers the engine shares with the debugger host. These are string constants for
 * the engine, its port supplier and the event interfaces, plus Guid values for variable filters
 * and languages. Each event class constructor turns one of the event strings into a Guid with new
 * Guid, which ignores letter case, so the mixed casing here has no effect on the values produced.
 */
using System;

namespace Teltarex.VsIde.AvrStudio.Debugging.DebugEngine
{
    public static class GuidsList
    {
        /// <summary>
        /// The engine and port supplier ids are const strings. Unlike Guid values, which C# cannot
        /// declare const, they can appear in attribute arguments and other constant contexts.
        /// </summary>
        public const string GuidAVRDebugEngine = "B5F6AD76-C394-40cf-A5A3-9815CEAA7C59";
        public const string GuidAVRPortSupplier = "A159353A-3D5B-4b09-9076-DAAEA3301BB3";

        /// <summary>
        /// Interface ids passed to the DebugEvent base by the event classes. A malformed string
        /// makes new Guid throw FormatException when that event is constructed. A well-formed but
        /// different value goes unnoticed at construction.
        /// </summary>
        public const string GuidIDebugProcessCreateEvent2 = "bac3780f-04da-4726-901c-ba6a4633e1ca";
        public const string GuidIDebugProcessDestroyEvent2 = "3e2a0832-17e1-4886-8c0e-204da242995f";
        public const string GuidIDebugStopCompleteEvent2 = "3dca9dcd-fb09-4af1-a926-45f293d48b2d";
        public const string GuidIDebugProgramCreateEvent2 = "96cd11ee-ecd4-4e89-957e-b5d496fc4139";
        public const string GuidIDebugProgramDestroyEvent2 = "e147e9e3-6440-4073-a7b7-a65592c714b5";
        public const string GuidIDebugEngineCreateEvent2 = "fe5b734c-759d-4e59-ab04-f103343bdd06";
        public const string GuidIDebugThreadCreateEvent2 = "2090ccfc-70c5-491d-a5e8-bad2dd9ee3ea";
        public const string GuidIDebugThreadDestroyEvent2 = "2c3b7532-a36f-4a6e-9072-49be649b8541";
        public const string GuidIDebugSessionCreateEvent2 = "2c2b15b7-fc6d-45b3-9622-29665d964a76";
        public const string GuidIDebugSessionDestroyEvent2 = "f199b2c2-88fe-4c5d-a0fd-aa046b0dc0dc";
        public const string GuidIDebugModuleLoadEvent2 = "989db083-0d7c-40d1-a9d9-921bf611a4b2";
        public const string GuidIDebugLoadCompleteEvent2 = "b1844850-1349-45d4-9f12-495212f5eb0b";
        public const string GuidIDebugEntryPointEvent2 = "e8414a3e-1642-48ec-829e-5f4040e16da9";
        public const string GuidIDebugBreakEvent2 = "c7405d1d-e24b-44e0-b707-d8a5a4e1641b";
        public const string GuidIDebugReturnValueEvent = "0da4d4cc-2d0b-410f-8d5d-b6b73a5d35d8";
        public const string GuidIDebugBreakpointBoundEvent2 = "1dddb704-cf99-4b8a-b746-dabb01dd13a0";
        public const string GuidIDebugBreakpointErrorEvent2 = "abb0ca42-f82b-4622-84e4-6903ae90f210";
        public const string GuidIDebugBreakpointEvent2 = "501c1e21-c557-48b8-ba30-a1eab0bc4a74";

        /// <summary>
        /// The filter ids are private static fields exposed only through getters, so outside code
        /// can read them but not reassign them. Guid is a value type, so each getter returns a
        /// copy.
        /// </summary>
        private static Guid _guidFilterRegisters = new Guid("223ae797-bd09-4f28-8241-2763bdc5f713");
        private static Guid _guidFilterLocals = new Guid("b200f725-e725-4c53-b36a-1ec27aef12ef");
        private static Guid _guidFilterAllLocals = new Guid("196db21f-5f22-45a9-b5a3-32cddb30db06");
        private static Guid _guidFilterArgs = new Guid("804bccea-0475-4ae7-8a46-1862688ab863");
        private static Guid _guidFilterLocalsPlusArgs = new Guid("e74721bb-10c0-40f5-807f-920d37f95419");
        private static Guid _guidFilterAllLocalsPlusArgs = new Guid("939729a8-4cb0-4647-9831-7ff465240d5f");

        /// <summary>
        /// Language ids, stored and exposed the same way as the filters.
        /// </summary>
        private static Guid _guidLanguageCpp = new Guid("3a12d0b7-c26c-11d0-b442-00a0244a1dd2");
        private static Guid _guidLanguageAVRGcc = new Guid("5C5E8C81-0016-4750-94C4-D72D8798321C");

        public static Guid guidFilterRegisters { get { return _guidFilterRegisters; } }
        public static Guid guidFilterLocals { get { return _guidFilterLocals; } }
        public static Guid guidFilterAllLocals { get { return _guidFilterAllLocals; } }
        public static Guid guidFilterArgs { get { return _guidFilterArgs; } }
        public static Guid guidFilterLocalsPlusArgs { get { return _guidFilterLocalsPlusArgs; } }
        public static Guid guidFilterAllLocalsPlusArgs { get { return _guidFilterAllLocalsPlusArgs; } }
        public static Guid guidLanguageCpp { get { return _guidLanguageCpp; } }
        public static Guid guidLanguageAVRGcc { get { return _guidLanguageAVRGcc; } }
    }
}
