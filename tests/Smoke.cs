using TradePlugin.Proxy.Data;
using Xunit;
public class Smoke { [Fact] public void Loads() { Assert.NotEqual(BoRequest.Create(0,1,"a",60,80,0,false).Guid, System.Guid.Empty); } }
