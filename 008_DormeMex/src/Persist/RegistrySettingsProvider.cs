/*
 * Maps .NET application settings onto the current user's registry. GetPropertyValues reads each
 * property's raw value from one key per settings group, and SetPropertyValues writes back only the
 * dirty values. Both methods build that key from ApplicationName and the context's GroupName, so
 * changing ApplicationName between a load and a save moves where values are written.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Microsoft.Win32;

namespace DormeMex.Persist {
	/// <summary>
	/// Settings provider named by PortfolioGUISettings: keeps each settings class's values for the
	/// current user under HKCU\Software\&lt;application&gt;\&lt;settings class&gt;, one string value per
	/// property. A property never saved keeps its default.
	/// </summary>
	public class RegistrySettingsProvider : SettingsProvider {
		private string applicationName = "AlviZo";

		public override string ApplicationName {
			get { return applicationName; }
			set { applicationName = value; }
		}

		public override void Initialize( string name, NameValueCollection config ) {
			// ProviderBase.Initialize throws on a null or empty name, so a default name is
			// substituted.
			base.Initialize( String.IsNullOrEmpty( name ) ? "RegistrySettingsProvider" : name, config );
		}

		private string KeyPath( SettingsContext context ) {
			return @"Software\" + applicationName + @"\" + (string)context["GroupName"];
		}

		public override SettingsPropertyValueCollection GetPropertyValues( SettingsContext context, SettingsPropertyCollection properties ) {
			SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
			// OpenSubKey returns null for a missing key and does not create it, so reading never
			// writes to the registry.
			using( RegistryKey key = Registry.CurrentUser.OpenSubKey( KeyPath( context ) ) ) {
				foreach( SettingsProperty property in properties ) {
					SettingsPropertyValue value = new SettingsPropertyValue( property );
					object stored = key == null ? null : key.GetValue( property.Name );
					// Leaving SerializedValue unset keeps the property's default value.
					if( stored != null ) {
						value.SerializedValue = stored;
					}
					// Clearing the flag means that values which were only loaded are skipped when
					// the settings are saved.
					value.IsDirty = false;
					values.Add( value );
				}
			}
			return values;
		}

		public override void SetPropertyValues( SettingsContext context, SettingsPropertyValueCollection values ) {
			using( RegistryKey key = Registry.CurrentUser.CreateSubKey( KeyPath( context ) ) ) {
				foreach( SettingsPropertyValue value in values ) {
					if( !value.IsDirty ) {
						continue;
					}
					object serialized = value.SerializedValue;
					if( serialized == null ) {
						// A null value removes the registry entry, and the next load returns the
						// default; false avoids an exception if the entry is already absent.
						key.DeleteValue( value.Name, false );
					} else {
						// Every value is stored as a string and comes back as a string
						// SerializedValue.
						key.SetValue( value.Name, serialized.ToString() );
					}
					value.IsDirty = false;
				}
			}
		}
	}
}
