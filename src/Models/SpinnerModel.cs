namespace NavigationStarter.Models
{
    /// <summary>
    /// What a settings spinner shows and where its value is saved.
    /// </summary>
    public class SpinnerModel<T>
    {
        public T DefaultValue { get; set; }
        public string SharedPrefKey { get; set; }
        public int OptionsArrayId { get; set; }
        public int ResourceId { get; set; }
        public Android.Widget.Spinner Spinner { get; set; }
    }
}
