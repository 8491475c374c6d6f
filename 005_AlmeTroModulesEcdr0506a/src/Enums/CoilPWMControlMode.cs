using System.ComponentModel;

namespace AlmeTro.Modules.Ecdr0506a.Enums
{
    public enum CoilPWMControlMode
    {
        /// <summary>
        /// Defines the PWM is Current Controlled
        /// </summary>
        [DescriptionAttribute("Current Control")]PWMCurrent = 0,
        /// <summary>
        /// Defines the PWM is duty cycle controlled
        /// </summary>
        [DescriptionAttribute("Duty Cycle Control")]PWMDutyCycle = 1,
    }
}
