/*
 * Modes for ParticleSystemSettings.AccelerationMode, with None as the zero default.
 */
namespace ZomDataTypes
{
    public enum AccelerationMode
    {
        None,
        Scalar,
        EndVelocity,
        Vector
    }
}
