// The way the numbers of a caravan run.
public enum StackDirection
{
    None,
    Ascending,
    Descending
}
