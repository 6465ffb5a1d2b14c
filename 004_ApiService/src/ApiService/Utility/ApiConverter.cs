/*
 * Converts temperatures between Fahrenheit and Celsius. For example, 212 °F gives (212 − 32) / 1.8
 * = 100 °C.
 */
namespace ApiService.Utility
{
    public static class ApiConverter
    {
        public static double FahrenheitToCelsius(double fahrenheit) => (fahrenheit - 32.0) / 1.8;

        public static double CelsiusToFahrenheit(double celsius) => celsius * 1.8 + 32.0;
    }
}
