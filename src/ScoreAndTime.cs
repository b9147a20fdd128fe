/*
 * Shows the current score, the time and the latest combo. On a new game it fades the panel in,
 * builds best-score and best-time suffixes from the statistics evaluator and reloads the player's
 * avatar. Score and time labels are rewritten only when the shown value changes. Combo messages
 * show for about 3 s, and a new combo restarts that timer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;  // StringBuilder
using System.IO;    // Directory

public class ScoreAndTime : MonoBehaviour, IMessageObserver
{
    public UILabel scoreLabel;
    public UILabel timeLabel;
    public UILabel comboLabel;
    public UITexture avatarTexture;

    public GameObject playerStatisticsEvaluator;
    private UIPanel _scoreAndTimePanel;
    private PlayerStatisticsEvaluator _statisticsEvaluator;
    private string bestScoreString;
    private string bestTimeString;

    private int _lastScore = -789;      // we don't want to init this value at 0 to automatically update the string at the beginning
    private int _lastMinutes = -789;    // we don't want to init this value at 0 to automatically update the string at the beginning
    private int _lastSeconds = -789;    // we don't want to init this value at 0 to automatically update the string at the beginning

    public void Awake()
    {
        _statisticsEvaluator = playerStatisticsEvaluator.GetComponent<PlayerStatisticsEvaluator>();
        _scoreAndTimePanel = GetComponent<UIPanel>();
        // Hidden until the first new-game message fades the panel in.
        _scoreAndTimePanel.alpha = 0.0f;

        MessageDispatcher.Instance.attachObserver(this, typeof(MessageCreateNewGameFromCurrentLayout));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTimeUpdated));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameScoreUpdated));
        MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongAddScore));
    }

    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        Type type = p_msg.GetType();
         if (type == typeof(MessageMahjongGameTimeUpdated))
        {
            OnTimeUpdated(((MessageMahjongGameTimeUpdated)p_msg).time);
        }
        else if (type == typeof(MessageMahjongGameScoreUpdated))
        {
            OnScoreUpdated(((MessageMahjongGameScoreUpdated)p_msg).score);
        }
        else if (type == typeof(MessageCreateNewGameFromCurrentLayout))
        {
            TweenAlpha.Begin(this.gameObject, 0.4f, 1.0f);
            TweenAlpha.Begin(comboLabel.gameObject, 0.30f, 0.0f);

            string layoutName = UserPreferences.GetLastLayoutPlayedName();
            string theme = UserPreferences.GetCurrentTheme();
            StatisticEntry.Difficulty difficulty = UserPreferences.GetCurrentDifficulty();

            //########################
            bestScoreString = string.Empty;
            bestTimeString = string.Empty;

            // If the evaluator is not ready, both suffixes stay empty and the labels show only the
            // current values.
            if (_statisticsEvaluator.IsReady())
            {
                int score = _statisticsEvaluator.GetLayoutBestScore(theme, layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, difficulty);
                int time = _statisticsEvaluator.GetLayoutBestTime(theme, layoutName, StatisticEntry.Mode.MODE_SINGLE_PLAYER, StatisticEntry.State.STATE_WON, difficulty);

                // A best value of 0 or less adds no suffix. For example, a best score of 1200
                // appends "/(" plus ConvertScore(1200) plus ")".
                if (score > 0)
                {
                    bestScoreString = "/(" + GlobalUtils.ConvertScore(score) + ")";
                }
                if (time > 0)
                {
                    bestTimeString = "/(" + GlobalUtils.ConvertToMinutesSeconds(time) + ")";
                }
            }
            //########################

            _lastScore = _lastMinutes = _lastSeconds = -10;
            // Resetting the caches to -10 first makes these zero updates differ from the cache, so
            // the labels are rewritten with the new suffixes even when the last game also showed
            // 0.
            OnScoreUpdated(0);
            OnTimeUpdated(0);

            // The previous avatar texture is destroyed before a new one is loaded.
            Destroy(avatarTexture.mainTexture);
            avatarTexture.mainTexture = null;
            StartCoroutine(UpdateAvatarTexture());
        }
        else if (type == typeof(MessageMahjongAddScore))
        {
            MessageMahjongAddScore message = (MessageMahjongAddScore)p_msg;
            OnCombo(message.score);
        }
    }

    private IEnumerator UpdateAvatarTexture()
    {
        string l_workingPlayerId = UserPreferences.GetCurrentPlayerID();
        string l_photoPath = GlobalUtils.GetPlayerPhotoPath(l_workingPlayerId);

        // The avatar stays hidden unless a photo loads and passes the width check.
        avatarTexture.gameObject.SetActive(false);

        // try to see if there's a facebook Photo (user and not provider)
        if (l_photoPath != null && l_photoPath.Length > 0)
        {
            l_photoPath = WWWIP.ReplaceSlashsWithBackslashsIfNeeded("file://" + l_photoPath);

            // it will fail anyway, but never use the IO manager inside the web thread
            if (FilesUtils.IsFileExists(l_photoPath))
            {
                WWW l_www = new WWW(l_photoPath);
                // The coroutine resumes once the read has finished or failed.
                yield return l_www;
                // Each read of texture makes a new one, so it is read once.
                Texture2D l_texture = l_www.error == null ? l_www.texture : null;
                l_www.Dispose();
                // Textures 32 pixels wide or less are destroyed and the avatar stays hidden; WWW
                // hands back a small placeholder texture when the data is not an image.
                if (l_texture != null && l_texture.width > 32)
                {
                    avatarTexture.gameObject.SetActive(true);
                    avatarTexture.mainTexture = l_texture;
                }
                else
                {
                    Destroy(l_texture);
                }
            }
        }
    }

    private void OnCombo(int p_score)
    {
        string message =  null;

        // Negative combos use one message, 0 to 299 the low one and 300 or more the high one. For
        // example, 250 gets the low message and 300 the high one.
        if (p_score < 0)
        {
            message = Localization.Get("scoretime.negativecombo", true);
        }
        else if (p_score < 300)
        {
            message = Localization.Get("scoretime.lowcombo", true);
        }
        else
        {
            message = Localization.Get("scoretime.highcombo", true);
        }

        // yes, I know this call is quite time-consumming ... 
        comboLabel.text = message.Replace("{0}", GlobalUtils.ConvertScore(p_score));
        // Stopping by name first restarts the timer, so an earlier run cannot fade out a newer
        // combo before its 3 s are up.
        StopCoroutine("FadeCombo");
        StartCoroutine("FadeCombo");
    }

    private IEnumerator FadeCombo()
    {
        TweenAlpha.Begin(comboLabel.gameObject, 0.30f, 1.0f);
        yield return new WaitForSeconds(3f);
        TweenAlpha.Begin(comboLabel.gameObject, 0.30f, 0.0f);
    }

    private void OnScoreUpdated(int p_score)
    {
        // Skips the localization and string work when the score has not changed.
        if (p_score != this._lastScore)
        {
            this._lastScore = p_score;

            // yes, I know this call is quite time-consumming ... 
            scoreLabel.text = Localization.Get("scoretime.score", true).Replace("{0}", GlobalUtils.ConvertScore(p_score)) + bestScoreString;
        }
    }

    private void OnTimeUpdated(float p_time)
    {
        int minutes;
        int seconds;

        GlobalUtils.ConvertToMinutesSeconds(p_time, out minutes, out seconds);
        // Compares minutes and seconds rather than the raw float, so the label changes at most
        // once per shown second. For example, if 61.2 and 61.9 convert to the same minutes and
        // seconds, the second call changes nothing.
        if (this._lastMinutes != minutes || this._lastSeconds != seconds)
        {
            this._lastMinutes = minutes;
            this._lastSeconds = seconds;

            // yes, I know this call is quite time-consumming ... 
            timeLabel.text = Localization.Get("scoretime.time", true).Replace("{0}", GlobalUtils.ConvertToMinutesSeconds(p_time)) + bestTimeString;
        }
    }
}
