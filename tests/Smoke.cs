namespace SolleBex.Tests;
public class Smoke { [Fact] public void Ok() => Assert.True(SolleBex.Core.Probe.Ready); }
