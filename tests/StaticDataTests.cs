/*
 * Checks the loaded static data and the code built on it. It covers null columns, upgrade math
 * applied to a separate record, the bonus pools and switching the language of enabled texts.
 * Localized builds an inactive object carrying the text component and a LocalizedText key, so the
 * key is set before the object is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using StaticData.Bonuses;
using StaticData.Upgrades;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StaticDataTests
{
    [Fact]
    public void DataLoadsTablesWithNullColumn()
    {
        Assert.Equal(14, StaticDb.Instance.weapon.Count);
        Assert.True(StaticDb.Instance.weapon[4].is_alt.Value);
        // IsNull tells an empty column apart from a set value: bullet 1 has none, while bullet 6
        // points to interactor 8.
        Assert.True(StaticDb.Instance.bullet[1].interactor2_id.IsNull);
        Assert.False(StaticDb.Instance.bullet[6].interactor2_id.IsNull);
        Assert.Equal(8, StaticDb.Instance.bullet[6].interactor2_id.Value);
        Assert.Equal(1, StaticDb.Instance.interactor[8].is_damage.Value);
        Assert.Equal(0, StaticDb.Instance.vehicle[4].show_in_game.Value);
        Assert.Equal("Garage", StaticDb.Instance.text.Values.Single(t => t.key.Value == "menu_garage").en.Value);
    }

    [Fact]
    public void UpgradesUseLoadedVehicle()
    {
        StaticData.vehicle loaded = StaticDb.Instance.vehicle[1];
        // The upgrades change a new record holding copies of vehicle 1's damage and speed, so the
        // loaded vehicle keeps its damage of 25.
        StaticData.vehicle record = StaticDb.InstantiateVehicleRecord;
        record.damage.Value = loaded.damage.Value;
        record.speed.Value = loaded.speed.Value;
        UpgradesInfo.ApplyUpgradeTower(record, 3);
        UpgradesInfo.ApplyUpgradeArmor(record, 5);
        // Tower level 3 adds 9 damage to 25; armor level 5 takes 25 speed from 50.
        Assert.Equal(25 + 9, record.damage.Value);
        Assert.Equal(50 - 25, record.speed.Value);
        Assert.Equal(25, loaded.damage.Value);
        Assert.Equal(900, UpgradesInfo.CalcStartPrice(3, 1));
        Assert.Equal(1200, UpgradesInfo.CalcTimeSeconds(2, 1));
        Assert.Equal(20, UpgradesInfo.CalcEndPrice(2, 1));
        Assert.Equal(1, UpgradesInfo.CalcEndPrice(1, 0));
    }

    [Fact]
    public void UnknownVehicleThrowsInCalcStartPrice()
    {
        // Vehicle 99 is not in the table, so the lookup throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => UpgradesInfo.CalcStartPrice(1, 99));
    }

    [Fact]
    public void BonusPoolHoldsNamedWeapons()
    {
        Assert.Equal(new[] { 2, 3, 4, 6, 7, 8, 9, 11, 12 }, BonusDb.m_bonuses.Select(b => b.m_recordWeapon.id.Value));
        Assert.DoesNotContain(BonusDb.m_bonuses, b => b.m_bAutoUse);
        // None of the listed pool is auto-use; the one auto-use bonus sits in the fixed pool with
        // weapon 13.
        Assert.Equal(13, BonusDb.m_fixedBonuses.Single(b => b.m_bAutoUse).m_recordWeapon.id.Value);
    }

    static GameObject Localized<T>(string strKey) where T : Component
    {
        GameObject go = new GameObject("label");
        // Deactivated before the components are added, so LocalizedText is enabled only after its
        // key is set.
        go.SetActive(false);
        go.AddComponent<T>();
        go.AddComponent<LocalizedText>().m_strKey = strKey;
        return go;
    }

    [Fact]
    public void SelectLanguageSwitchesEnabledTexts()
    {
        EngineHost.Reset();
        LocalizedText.SelectLanguage(ELanguage.EN);
        GameObject goText = Localized<Text>("menu_play");
        GameObject goTmp = Localized<TMPro.TextMeshProUGUI>("menu_garage");
        // A null key makes LocalizedText work on the dropdown's options instead of a single text.
        GameObject goDd = Localized<Dropdown>(null);
        Dropdown dd = goDd.GetComponent<Dropdown>();
        dd.options.Add(new Dropdown.OptionData { text = "ok" });
        dd.options.Add(new Dropdown.OptionData { text = "cancel" });
        // This label is never activated, so a language switch leaves it untranslated.
        GameObject goOff = Localized<Text>("back");
        foreach (GameObject go in new[] { goText, goTmp, goDd })
        {
            go.SetActive(true);
        }
        // One step lets the enabled labels apply their English text.
        EngineHost.Step(0.02f);
        Assert.Equal("Play", goText.GetComponent<Text>().text);

        LocalizedText.SelectLanguage(ELanguage.RU);
        Assert.Equal("Играть", goText.GetComponent<Text>().text);
        Assert.Equal("Гараж", goTmp.GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal("Отмена", dd.options[1].text);
        Assert.NotEqual("Назад", goOff.GetComponent<Text>().text);
        // The chosen language is saved as its enum value under "language"; the default of -5 would
        // mean nothing was saved.
        Assert.Equal((int)ELanguage.RU, PlayerPrefs.GetInt("language", -5));

        LocalizedText.SelectLanguage(ELanguage.PL);
        Assert.Equal("Graj", goText.GetComponent<Text>().text);
        Assert.Equal("Anuluj", dd.options[1].text);
        foreach (GameObject go in new[] { goText, goTmp, goDd })
        {
            go.SetActive(false);
        }
        // Deactivating the labels, going back to English and resetting leaves later tests in the
        // default state.
        LocalizedText.SelectLanguage(ELanguage.EN);
        EngineHost.Reset();
    }

    [Fact]
    public void KeyMissingFromTextTableThrows()
    {
        EngineHost.Reset();
        LocalizedText.SelectLanguage(ELanguage.EN);
        GameObject go = Localized<Text>("exit");
        go.SetActive(true);
        EngineHost.Step(0.02f);
        Assert.Equal("Exit", LocalizedText.GetText("exit"));
        Assert.Throws<KeyNotFoundException>(() => LocalizedText.GetText("no_such_key"));
        go.SetActive(false);
        EngineHost.Reset();
    }
}
