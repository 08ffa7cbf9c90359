-- Resets the player's progress to a first start: DbHelper.ResetSettings runs this, split on the
-- semicolon, when PlayerState.Reset wipes the game. The rows are the ones the migrations made, and device
-- flags, the settings version, prices and packs stay. It can run any number of times. No semicolon may
-- stand inside a string or a comment.
UPDATE PlayerSettings SET Value = '0' WHERE Key IN ('k_PlayerCoins', 'k_PlayerKeys', 'k_PlayerCoinsDoubled',
'k_highScore', 'k_shieldTutorial', 'k_CurrentDailyMission', 'k_NextDailyMission', 'k_CurrentTransport_',
'k_CurrentPlayerSkin_', 'k_magnetBoostProgress', 'k_highJumpBoostProgress', 'k_doubleScoreBoostProgress',
'k_shieldBoostProgress', 'k_multiBoostProgress', 'k_doubleScoreBikeProgress', 'k_highJumpBikeProgress',
'k_magnetBikeProgress', 'k_addCoinsBikeProgress', 'k_resurrectionChanceProgress')
  OR Key LIKE 'k_BuyedTransportBase_%' OR Key LIKE 'k_BuyedPlayerSkin_%';
UPDATE PlayerSettings SET Value = '1' WHERE Key IN ('k_PlayerLevel', 'k_MusicEnabled', 'k_SoundEnabled',
'k_PlayerMultiplier', 'k_firstGame', 'k_BuyedTransportBase_0', 'k_BuyedPlayerSkin_0');
UPDATE PlayerSettings SET Value = '2' WHERE Key = 'k_PlayerHearts';
UPDATE MissionsState SET Value = CASE WHEN Key LIKE '%currentMissionCoolDown' THEN '0' ELSE '' END;
UPDATE MissionsStatistics SET Value = CASE WHEN Key = 'completeMissionCountToNextPlayerLevel' THEN '3' ELSE '0' END;
UPDATE DailyMission SET Value = '0';
UPDATE Bonuses SET Value = '0';
UPDATE AchievementState SET Value = '0' WHERE Key LIKE '%_current'
