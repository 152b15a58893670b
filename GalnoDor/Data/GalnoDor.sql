-- GalnoDor game database: one table per DbTable class, named as the class, `id` first.
-- Types as sqlite-net reads them back: bool as integer, float as real, DateTime as bigint ticks.

CREATE TABLE Cake (id INTEGER PRIMARY KEY AUTOINCREMENT, idName varchar, showName varchar, prices varchar, popularity varchar, caducity varchar, currentLevel integer, purchased integer, minRankToUnlock integer, iconName varchar);
INSERT INTO Cake VALUES
	(1, 'cake_vanilla', 'CAKE_VANILLA', '0;100;250', '10;15;20', '4;6;8', 1, 1, 1, 'icon_cake_vanilla'),
	(2, 'cake_chocolate', 'CAKE_CHOCOLATE', '20;150;300', '15;20;25', '5;7;9', 1, 0, 1, 'icon_cake_chocolate'),
	(3, 'cake_strawberry', 'CAKE_STRAWBERRY', '40;200;400', '20;25;30', '6;8;10', 1, 0, 2, 'icon_cake_strawberry'),
	(4, 'cake_lemon', 'CAKE_LEMON', '60;300;600', '25;30;35', '8;10;12', 1, 0, 3, 'icon_cake_lemon');

CREATE TABLE FinalTopping (id INTEGER PRIMARY KEY AUTOINCREMENT, idName varchar, showName varchar, currentLevel integer, prices varchar, popularity varchar, minRankToUnlock integer, purchased integer);
INSERT INTO FinalTopping VALUES
	(1, 'topping_cherry', 'TOPPING_CHERRY', 1, '0', '5;8;12', 1, 1),
	(2, 'topping_candle', 'TOPPING_CANDLE', 1, '50', '10;14;18', 1, 0),
	(3, 'topping_crown', 'TOPPING_CROWN', 1, '120', '15;20;25', 2, 0);

CREATE TABLE Rank (id INTEGER PRIMARY KEY AUTOINCREMENT, name varchar, nextRankExp integer);
INSERT INTO Rank VALUES (1, 'Rank 1', 100), (2, 'Rank 2', 150), (3, 'Rank 3', 200), (4, 'Rank 4', 300), (5, 'Rank 5', 400),
	(6, 'Rank 6', 550), (7, 'Rank 7', 700), (8, 'Rank 8', 900), (9, 'Rank 9', 1200), (10, 'Rank 10', 1500);

CREATE TABLE Star (id INTEGER PRIMARY KEY AUTOINCREMENT, rank integer, star1Height integer, star2Height integer, star3Height integer);
INSERT INTO Star VALUES (1, 1, 5, 10, 15), (2, 2, 6, 11, 16), (3, 3, 7, 12, 17), (4, 4, 8, 13, 18), (5, 5, 9, 14, 19),
	(6, 6, 10, 15, 20), (7, 7, 11, 16, 21), (8, 8, 12, 17, 22), (9, 9, 13, 18, 23), (10, 10, 14, 19, 24);

CREATE TABLE Shelf (id INTEGER PRIMARY KEY AUTOINCREMENT, bonus real, maxPrice real);
INSERT INTO Shelf VALUES (1, 1, 100), (2, 1.5, 500), (3, 2, 2000);

CREATE TABLE Currency (id INTEGER PRIMARY KEY AUTOINCREMENT, code varchar, amount integer);
INSERT INTO Currency VALUES (1, 'SC', 200), (2, 'HC', 30);

CREATE TABLE CurrentState (id INTEGER PRIMARY KEY AUTOINCREMENT, currentCake varchar, currentFinalTopping varchar, currentRankExp real, totalExp real, currentRank integer);
INSERT INTO CurrentState VALUES (1, 'cake_vanilla', 'topping_cherry', 0, 0, 1);

CREATE TABLE GameSettings (id INTEGER PRIMARY KEY AUTOINCREMENT, idName varchar, value real);
INSERT INTO GameSettings VALUES (1, 'DatabaseVersion', 5), (2, 'MiniGameCurrencyDistance', 20), (3, 'MiniGameCurrencyMargin', 5);

CREATE TABLE UserSettings (id INTEGER PRIMARY KEY AUTOINCREMENT, playFabDataVersion integer, language varchar, musicVolume real, totalPlayedTime real, fxVolume real, musicMuted integer, sessionNumber integer, partidaNumber integer, fxMuted integer, qualityLevel integer, allowVibration integer);
INSERT INTO UserSettings VALUES (1, 0, 'English', 1, 0, 1, 0, 0, 0, 0, 0, 1);

CREATE TABLE LocalizedText (id INTEGER PRIMARY KEY AUTOINCREMENT, key varchar, es varchar, en varchar);
INSERT INTO LocalizedText VALUES
	(1, 'CAKE_VANILLA', 'Pastel de vainilla', 'Vanilla cake'),
	(2, 'CAKE_CHOCOLATE', 'Pastel de chocolate', 'Chocolate cake'),
	(3, 'CAKE_STRAWBERRY', 'Pastel de fresa', 'Strawberry cake'),
	(4, 'CAKE_LEMON', 'Pastel de limón', 'Lemon cake'),
	(5, 'TOPPING_CHERRY', 'Cereza', 'Cherry'),
	(6, 'TOPPING_CANDLE', 'Vela', 'Candle'),
	(7, 'TOPPING_CROWN', 'Corona', 'Crown'),
	(8, 'PLAYFAB_ASK_FOR_LINK', '¿Quieres vincular tu partida a la cuenta {0}?', 'Do you want to link your game to the account {0}?');

CREATE TABLE ExposedCake (id INTEGER PRIMARY KEY AUTOINCREMENT, idName varchar, currentShelf integer, currentColumn integer, incomePerHour real, maxCapacity real, durability real, caducityDate bigint, lastHarvest bigint, currentLevel integer, stars integer);
