/*
 * Enumerates the two project kinds, ImpulseConverter and BlankECUxxxxInterface.
 */
namespace AlmeTro.Modules.Ecuxxxx
{
    public enum EcuxxxxProjectTypes
    {
        ImpulseConverter,
        BlankECUxxxxInterface
    }
}
