namespace NCheck.Core.Properties
{
    /// <summary>The capture defaults that the program's settings start from.</summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [System.Configuration.ApplicationScopedSetting, System.Configuration.DefaultSettingValue("480")]
        public int CaptureHeight => (int)this[nameof(CaptureHeight)];

        [System.Configuration.ApplicationScopedSetting, System.Configuration.DefaultSettingValue("640")]
        public int CaptureWidth => (int)this[nameof(CaptureWidth)];

        [System.Configuration.ApplicationScopedSetting, System.Configuration.DefaultSettingValue("False")]
        public bool CaptureMirror => (bool)this[nameof(CaptureMirror)];

        [System.Configuration.ApplicationScopedSetting, System.Configuration.DefaultSettingValue("32")]
        public int CaptureColorDepth => (int)this[nameof(CaptureColorDepth)];

        [System.Configuration.ApplicationScopedSetting, System.Configuration.DefaultSettingValue("30")]
        public int CaptureFps => (int)this[nameof(CaptureFps)];
    }
}
