namespace LanviRia.Properties {
    
    // This class allows you to handle specific events on the settings class:
    //  The SettingsSaving event is raised before the setting values are saved.
    internal sealed partial class Settings {
        
        public Settings() {
            this.SettingsSaving += this.SettingsSavingEventHandler;
        }
        
        // Mono's settings provider writes a setting never assigned in this process as an empty value;
        // assigning each its own current value keeps the defaults (e.g. the keyword templates).
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e) {
            foreach (global::System.Configuration.SettingsProperty myProperty in this.Properties) {
                this[myProperty.Name] = this[myProperty.Name];
            }
        }
    }
}
