using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's level is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    public GameTests() => Level.Start();

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void FuelBurnsDown() {
        Level.Run("12");
        Assert.Equal("90", Find<Text>("Fuel").text);
        Assert.Equal(Color.green, Find<Text>("Fuel").color);
    }
}
