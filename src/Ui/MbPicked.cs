using System.Collections.Generic;

namespace SolleBex.Ui;

/// <summary>A chosen lookup result: the proposed names and the release behind them.</summary>
public sealed record MbPicked(List<string?> Names, string Release);
