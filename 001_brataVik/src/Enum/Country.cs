using System.ComponentModel.DataAnnotations;

namespace brataVik.Enum
{
    /// <summary>
    /// The country whose hub serves the user. Values start at 1 because callers reject the default
    /// value; US stays first so that picker index 0 is the US.
    /// </summary>
    public enum Country
    {
        [Display(Name = "United States")]
        US = 1,

        [Display(Name = "Canada")]
        Can = 2
    }
}
