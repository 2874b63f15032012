/*
 * Declares the handler signature for settings family serialization events.
 */
namespace TELRARA.Framework.SettingsFamily
{
    public delegate void SettingsFamilySerializeHandler(object sender, SettingsFamilySerializeEventArgs e);
}
