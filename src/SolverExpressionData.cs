/// <summary>
/// One computed column of a results table: the expression after '=', the symbol of the column it
/// fills, and its kind ("" per-row formula, "avg" average, "rat" ratio).
/// </summary>
public class SolverExpressionData
{
    public SolverExpressionData(string solverExpression, string resultSymbol, string arg)
    {
        SolverExpression = solverExpression;
        ResultSymbol = resultSymbol;
        Arg = arg;
    }

    public string SolverExpression { get; private set; }
    public string ResultSymbol { get; private set; }
    public string Arg { get; private set; }
}
