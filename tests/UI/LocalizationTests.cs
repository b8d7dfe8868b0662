/*
 * Tests localization on UI texts and text meshes: switching language through a slider, applying
 * per-language font size and materials from a config, and showing the term held in a reactive
 * string. Each test starts with English and Portuguese (Brazil) language assets. Labels are
 * Localize components on a Text, with a term and an optional secondary font term. Changes made
 * through the localization manager are read back on the texts either right away or after a step.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Loader;

public class LocalizationTests : Host
{
    private readonly LocalizationFontSizeHelperLanguage _english, _portuguese;

    public LocalizationTests()
    {
        _english = Language("English");
        _portuguese = Language("Portuguese (Brazil)");
    }

    private static LocalizationFontSizeHelperLanguage Language(string name)
        => Asset<LocalizationFontSizeHelperLanguage>(("Language", name), ("Supported", true));

    private static Localize Label(string term, string fontTerm = "")
    {
        var label = new GameObject(term, typeof(RectTransform), typeof(Text)).AddComponent<Localize>();
        // The secondary term names the font entry that sizes the text; a label left with the empty
        // default has none.
        label.mTermSecondary = fontTerm;
        label.SetTerm(term);
        return label;
    }

    [Fact]
    public void TheLanguageSliderSwitchesTheLanguageAndTheTextsFollow()
    {
        var yes = Label("GENERAL/YES");
        var menu = new GameObject("Language Menu");
        // The menu stays inactive while its fields are wired, so its components start only on
        // activation, with everything already set.
        menu.SetActive(false);
        var slider = menu.AddComponent<Slider>();
        slider.wholeNumbers = true;
        var sliderButtons = menu.AddComponent<SliderToButtonHelper>();
        Set(sliderButtons, "_slider", slider);
        var picker = menu.AddComponent<ChangeLanguageController>();
        Set(picker, "_supportedLanguages", new List<LocalizationFontSizeHelperLanguage> { _english, _portuguese });
        Set(picker, "_languageSlider", slider);
        Set(picker, "_languageSliderToButton", sliderButtons);
        // Both slider-to-button events call ChangeLanguage, so moving the slider either way
        // switches the language.
        sliderButtons.OnIncrease.Register(picker.ChangeLanguage);
        sliderButtons.OnDecrease.Register(picker.ChangeLanguage);
        var heard = new List<string>();
        picker.OnChangeLanguage.Register(code => heard.Add(code));
        menu.SetActive(true);
        // With two supported languages the slider spans 0 to 1 and starts at 0, on English.
        Assert.Equal(1f, slider.maxValue);
        Assert.Equal(0f, slider.value);
        Assert.Equal("Yes", yes.GetComponent<Text>().text);

        // Value 1 picks the second language, pt-BR, and the label updates at once; going back to 0
        // restores English, and each switch reports its language code.
        slider.value = 1f;
        Assert.Equal("pt-BR", LocalizationManager.CurrentLanguageCode);
        Assert.Equal("Sim", yes.GetComponent<Text>().text);
        slider.value = 0f;
        Assert.Equal("Yes", yes.GetComponent<Text>().text);
        Assert.Equal(new[] { "pt-BR", "en" }, heard);
    }

    [Fact]
    public void TextsTakeTheFontSizeAndMaterialOfTheLanguage()
    {
        Material enUI = new Material((Shader)null), ptUI = new Material((Shader)null), enMesh = new Material((Shader)null), ptMesh = new Material((Shader)null);
        // Only the FONT/TITLE term is configured: size 40 with the English materials, or 32 with
        // the Portuguese ones.
        var config = Asset<LocalizationFontSizeHelperConfig>(("Configs", new List<LocalizationFontSizeTermConfig>
        {
            new LocalizationFontSizeTermConfig
            {
                FontTerm = new LocalizedString { mTerm = "FONT/TITLE" },
                Languages = new List<LocalizationFontSizeLanguageSizeConfig>
                {
                    new LocalizationFontSizeLanguageSizeConfig { Language = _english, FontSize = 40, FontMaterialToUI = enUI, FontMaterialToMesh = enMesh },
                    new LocalizationFontSizeLanguageSizeConfig { Language = _portuguese, FontSize = 32, FontMaterialToUI = ptUI, FontMaterialToMesh = ptMesh }
                }
            }
        }));
        var title = Sized<LocalizationFontSizeHelperTextUI>(Label("GENERAL/YES", "FONT/TITLE").gameObject, config);
        var sized = 0;
        ((VoidGameEvent)Get(title, "OnChangeSize")).Register(() => sized++);
        var sign = new GameObject("Sign", typeof(TextMesh), typeof(MeshRenderer)).AddComponent<Localize>();
        sign.mTermSecondary = "FONT/TITLE";
        var mesh = Sized<LocalizationFontSizeHelperTextMesh>(sign.gameObject, config);
        // A label with no font term keeps its own size of 20 through the language change.
        var plain = Label("GENERAL/NO").GetComponent<Text>();
        plain.fontSize = 20;
        Sized<LocalizationFontSizeHelperTextUI>(plain.gameObject, config);
        var text = title.GetComponent<Text>();
        Assert.Equal(40, text.fontSize);
        Assert.Equal(enUI, text.material);
        Assert.Equal(40, sign.GetComponent<TextMesh>().fontSize);
        Assert.Equal(enMesh, sign.GetComponent<MeshRenderer>().sharedMaterial);

        // Sizes and materials change as soon as the language is set, but the title's size-change
        // event is raised only after the next step, twice by then.
        LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
        Assert.Equal(32, text.fontSize);
        Assert.Equal(ptUI, text.material);
        Assert.Equal(32, sign.GetComponent<TextMesh>().fontSize);
        Assert.Equal(ptMesh, sign.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(20, plain.fontSize);
        Assert.Equal(0, sized);
        EngineLoop.Step();
        Assert.Equal(2, sized);
    }

    // A helper laid out in a text's prefab: its config is set before the text is enabled.
    private static T Sized<T>(GameObject text, LocalizationFontSizeHelperConfig config) where T : LocalizationFontSizeHelperBase
    {
        text.SetActive(false);
        var helper = text.AddComponent<T>();
        Set(helper, "_helperConfig", config);
        text.SetActive(true);
        return helper;
    }

    [Fact]
    public void ReactiveTermsShowTheTermTheyHold()
    {
        var term = Asset<StringReactiveScriptable>();
        term.SetValue("GENERAL/YES");
        // Once the component has had a step, the reactive value replaces the label's own term.
        var text = Label("GENERAL/EMPTY").gameObject.AddComponent<LocalizeTextRSC>();
        Set(text, "_reactiveScriptable", term);
        var mesh = new GameObject("Sign", typeof(TextMesh), typeof(Localize)).AddComponent<LocalizeTextMeshRSC>();
        Set(mesh, "_reactiveScriptable", term);
        EngineLoop.Step();
        Assert.Equal("Yes", text.GetComponent<Text>().text);
        Assert.Equal("Yes", mesh.GetComponent<TextMesh>().text);

        // A new value updates both texts at once. An empty value leaves the last text in place,
        // and a language change still translates that text again.
        term.SetValue("GENERAL/NO");
        Assert.Equal("No", text.GetComponent<Text>().text);
        Assert.Equal("No", mesh.GetComponent<TextMesh>().text);
        term.SetValue("");
        Assert.Equal("No", text.GetComponent<Text>().text);
        LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
        Assert.Equal("Não", mesh.GetComponent<TextMesh>().text);
    }
}
