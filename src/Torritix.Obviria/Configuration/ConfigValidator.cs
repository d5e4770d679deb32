using System;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     Checks a value before it is set from outside (<see cref="Config{TSelf}.SetValue" />): the value is stored only
    ///     when the check returns null or an instance of the success type; the check's result is handed back.
    /// </summary>
    public sealed class ConfigValidator<T>
    {

        readonly Type _SuccessType;
        readonly Func<T, object> _Validate;

        public ConfigValidator(Type successType, Func<T, object> validate)
        {

            _SuccessType = successType;
            _Validate = validate;

        }

        internal object Validate(T value, out bool isValid)
        {

            object result = _Validate(value);
            isValid = result == null || _SuccessType.IsInstanceOfType(result);

            return result;

        }

    }

}
