public enum HandState
{
    Resting,
    Aiming,
    Holding
}
