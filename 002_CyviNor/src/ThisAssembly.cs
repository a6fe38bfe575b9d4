using System.Runtime.CompilerServices;

/// Provides information about the git repository the project was built from.
internal class ThisAssembly {
    /// Default constructor that is sometimes used for deserialization.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ThisAssembly() { }

    /// Provides information about the git repository the project was built from.
    public class Git {
        /// The description of the commit the project was built from.
        public const string Tag = "4.0.10-124-gf72eae3f";

        // <summary>Default constructor that is sometimes used for deserialization.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Git() { }

        /// <summary>
        /// The base tag of the version.
        /// </summary>
        public class BaseVersion {

            /// Default constructor that is sometimes used for deserialization.
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BaseVersion() { }
        }

        /// <summary>Provides SemVer v1.0.0 compatible information.</summary>
        public class SemVer {
            /// The label of the version.
            public const string Label = "";

            /// The source of the label.
            public const string Source = "Tag";

            /// Default constructor that is sometimes used for deserialization.
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SemVer() { }
        }
    }
}
