using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : ModTest
{
    /// <summary>
    /// Startup is left to the test itself.
    /// </summary>
    public StartTests() : base(start: false)
    {
    }

    [Fact]
    public void TheModMenuIsAddedOnceOnTheFirstSceneAfterTheMainMenu()
    {
        Doorstop.Entrypoint.Start();
        SceneManager.LoadScene("MainMenu");
        // The main menu alone does not add the mod object.
        Assert.Empty(Active<SupermarketSimulatorTikTok>());

        SceneManager.LoadScene("Street");
        // Loading Street a second time must not add a second mod object.
        SceneManager.LoadScene("Street");

        SupermarketSimulatorTikTok mod = Assert.Single(Active<SupermarketSimulatorTikTok>());
        Assert.Equal("Mod Menu", mod.name);
        Assert.NotNull(mod.GetComponent<PlayerUtilitiesBehaviour>());
        Assert.Single(Active<PlayerUtilitiesBehaviour>());
        // Starts the mod, so that quitting after the test stops its server.
        Engine.Frame(FrameLength);
    }
}

public class ServerTests : ModTest
{
    [Fact]
    public void APostIsAnsweredAtOnceAndCarriedOutOnTheNextFrame()
    {
        float before = MoneyManager.Instance.Money;

        // This posts directly instead of calling Send, so no frame runs before the unchanged money
        // is checked.
        HttpResponseMessage response = Http.PostAsync("givemoney", new StringContent("{\"amount\": \"250\"}")).Result;

        Assert.Equal("{\"success\": true}", response.Content.ReadAsStringAsync().Result);
        Assert.Equal(before, MoneyManager.Instance.Money);
        Engine.Frame(FrameLength);
        Assert.Equal(before + 250f, MoneyManager.Instance.Money);
    }

    [Fact]
    public void OptionsIsAnsweredWithTheCorsHeadersAndQuitStopsTheServer()
    {
        HttpResponseMessage response = Http.SendAsync(new HttpRequestMessage(HttpMethod.Options, "givemoney")).Result;

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("*", response.Headers.GetValues("Access-Control-Allow-Origin").Single());
        Assert.Equal("POST, OPTIONS", response.Headers.GetValues("Access-Control-Allow-Methods").Single());
        Assert.Equal("Content-Type", response.Headers.GetValues("Access-Control-Allow-Headers").Single());

        Engine.Quit();
        // Once the server has stopped, the post fails. .Result wraps the failure, which is why any
        // exception type is accepted.
        Assert.ThrowsAny<Exception>(() => Http.PostAsync("givemoney", new StringContent("{}")).Result);
    }

    [Fact]
    public void AnUnknownCommandOrABodyThatIsNotJsonIsLoggedAndTheServerGoesOn()
    {
        // Send still requires a success status, so an unknown command is only logged.
        Send("dance");
        Assert.Contains("Unknown function: dance", Log);

        Send("givemoney", "not json");
        // A body that is not JSON logs the reader exception, and the next command still runs.
        Assert.Contains("Error: Newtonsoft.Json.JsonReaderException", Log);

        float before = MoneyManager.Instance.Money;
        Send("givemoney", "{\"amount\": \"5\"}");
        Assert.Equal(before + 5f, MoneyManager.Instance.Money);
    }
}
