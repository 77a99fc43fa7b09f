namespace MetaVideoEditorEvolved.UI
{
    /// <summary>
    /// The editor's session: its item and the engine's item are one object.
    /// </summary>
    public class KernelSessionManager
    {
        public static KernelSessionManager SessionInstance { get; } = new KernelSessionManager();

        /// <summary>
        /// The engine kernel that is running.
        /// </summary>
        public mveEngine.Kernel RealKernel
        {
            get { return mveEngine.Kernel.Instance; }
        }
    }
}
