using System.ComponentModel;

namespace AlmeTro.Modules.Evdr0201a.Enums
{
  public static class PartNumberExtensions
  {
    /// <summary>
    /// Converts an ExDR0201AType value to a string using its Description attribute.
    /// </summary>
    public static string ToDescriptionString ( this ExDR0201AType value )
    {
      DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField( value.ToString() ).GetCustomAttributes( typeof( DescriptionAttribute ), false );
      return attributes.Length > 0 ? attributes[0].Description : value.ToString();
    }

  }//End class PartNumberExtensions
}
