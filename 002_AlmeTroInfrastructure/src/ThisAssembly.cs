internal sealed class ThisAssembly {
    internal const string AssemblyCopyright = "Copyright © . All rights reserved.";
    private ThisAssembly() {
    }
}
