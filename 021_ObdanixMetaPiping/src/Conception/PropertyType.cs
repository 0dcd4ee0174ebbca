using System.Windows.Controls;

namespace Obdanix.MetaPiping.Conception
{
    /// <summary>
    /// Seçilen özellik tipi enum'ı.
    /// RoomTemperature       = Tasarım Odası Icinde Sicaklik
    /// DesignConditions      = Tasarım Koşulları
    /// PipingCode            = Boru Hattı Kodları
    /// Soil                  = Zemin
    /// Stress                = Gerilme Seviyeleri
    /// Section               = Boru Kesit Özellikleri
    /// EndConditions         = Boru Uç Koşulları
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// Values are by position, so new entries belong at the end to keep stored numbers valid.
        /// </summary>
        RoomTemperature,
        DesignConditions,
        PipingCode,
        Soil,
        Stress,
        Section,
        EndConditions,
        // The structure's inertia data (005's property menu).
        InertiaData
    }
    

}
