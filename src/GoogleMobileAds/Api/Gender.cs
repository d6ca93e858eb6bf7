namespace GoogleMobileAds.Api
{
  /// <summary>Represents a user's gender.</summary>
  public enum Gender
  {
    /// <summary>
    /// Unknown is explicitly 0, which makes it the value of any unset Gender.
    /// </summary>
    Unknown = 0,  /// <summary>Uknown gender.</summary>
    Male,   /// <summary>Male gender.</summary>
    Female   /// <summary>Female gender.</summary>
  }
}
