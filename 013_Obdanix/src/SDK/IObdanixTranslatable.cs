/*
 * Defines two language values and an interface with one parameterless TranslateAll method.
 */
namespace Obdanix.SDK
{
    public enum Language
    {
        English,
        Français
    }

    public interface IObdanixTranslatable
    {
        void TranslateAll();
    }
}
