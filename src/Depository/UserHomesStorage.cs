namespace ZenteZo.Depository
{
    /// <summary>
    /// Class made to be serialized and deserialized into json files.
    /// Containing data relevant for User Homes module.
    /// </summary>
    public class UserHomesStorage
    {
        /// <summary>
        /// Settings for the user homes module; each cost or timer has its own enable flag, and its
        /// amount is stored even when that flag is off.
        /// </summary>
        public bool TimerEnabled;
        public float TimerMinutes;
        public bool CostCaloriesEnabled;
        public float CostCaloriesAmount;
        public bool CostGlobalCurrencyEnabled;
        public float CostGlobalCurrencyAmount;

        /// <summary>
        /// Arguments map one to one, in order, onto the six fields below.
        /// </summary>
        public UserHomesStorage(bool isTimerEnabled, float timerInMinutes, bool costCaloriesEnabled, float costCaloriesAmount, bool costGlobalCurrencyEnabled, float costGlobalCurrencyAmount)
        {
            this.TimerEnabled = isTimerEnabled;
            this.TimerMinutes = timerInMinutes;
            this.CostCaloriesEnabled = costCaloriesEnabled;
            this.CostCaloriesAmount = costCaloriesAmount;
            this.CostGlobalCurrencyEnabled = costGlobalCurrencyEnabled;
            this.CostGlobalCurrencyAmount = costGlobalCurrencyAmount;
        }
    }
}
