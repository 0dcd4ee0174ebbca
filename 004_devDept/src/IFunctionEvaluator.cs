/// <summary>
/// Evaluates a function of a given order over a slice of a value array and returns a double.
/// </summary>
internal interface IFunctionEvaluator
{
	double Evaluate(int order, double[] values, int start, int count);
}
