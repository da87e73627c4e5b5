namespace IxviDor.Performance.MachineLearningElements
{
    /// <summary>
    /// The element namespace places this beside Node2D and the classifier types.
    /// </summary>
    public class Bagging
    {
    }
}
