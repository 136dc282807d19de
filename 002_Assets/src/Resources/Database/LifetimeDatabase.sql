CREATE TABLE "GameSaveInfo" ("id" integer PRIMARY KEY AUTOINCREMENT, "teamName" varchar, "competitionName" varchar, "year" integer, "week" integer, "lastLoaded" integer);
