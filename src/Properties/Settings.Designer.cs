namespace LanviRia.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName {
            get {
                return ((string)(this["UserName"]));
            }
            set {
                this["UserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password {
            get {
                return ((string)(this["Password"]));
            }
            set {
                this["Password"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseSSL {
            get {
                return ((bool)(this["UseSSL"]));
            }
            set {
                this["UseSSL"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Priority1EmailField {
            get {
                return ((string)(this["Priority1EmailField"]));
            }
            set {
                this["Priority1EmailField"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Priority2EmailField {
            get {
                return ((string)(this["Priority2EmailField"]));
            }
            set {
                this["Priority2EmailField"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Priority3EmailField {
            get {
                return ((string)(this["Priority3EmailField"]));
            }
            set {
                this["Priority3EmailField"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedFields {
            get {
                return ((string)(this["SelectedFields"]));
            }
            set {
                this["SelectedFields"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastFormImport {
            get {
                return ((string)(this["LastFormImport"]));
            }
            set {
                this["LastFormImport"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("News & Mail Service.Newsletter.Abmeldung.<jobid> ")]
        public string NewsletterStichwortAbmeldung {
            get {
                return ((string)(this["NewsletterStichwortAbmeldung"]));
            }
            set {
                this["NewsletterStichwortAbmeldung"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("News & Mail Service.Newsletter.Beschwerde.<jobid> ")]
        public string NewsletterStichwortBeschwerde {
            get {
                return ((string)(this["NewsletterStichwortBeschwerde"]));
            }
            set {
                this["NewsletterStichwortBeschwerde"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.locator.example/svinfo/alnedex4cobra/")]
        public string LocatorUrl {
            get {
                return ((string)(this["LocatorUrl"]));
            }
            set {
                this["LocatorUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.fallback.example/svinfo/alnedex4cobra/")]
        public string LocatorFallbackUrl {
            get {
                return ((string)(this["LocatorFallbackUrl"]));
            }
            set {
                this["LocatorFallbackUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://v3.sender.example")]
        public string AlnedexDomain {
            get {
                return ((string)(this["AlnedexDomain"]));
            }
            set {
                this["AlnedexDomain"] = value;
            }
        }
    }
}
