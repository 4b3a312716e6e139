public enum GripType
{
}
