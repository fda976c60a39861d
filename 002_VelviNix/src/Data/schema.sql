-- PostgreSQL tables for JaldezaContext (table = class name, column = property name, schema "public").
CREATE TABLE IF NOT EXISTS public."AptContainerDb" ("Id" text PRIMARY KEY, "RoomCount" int4 NOT NULL, "AptLocationCode" text,
  "Euro" bool NOT NULL, "Class" text, "Area" float8 NOT NULL, "HorisontalStepsString" text, "VerticalStepsString" text,
  "ModuleCodeString" text, "LayoutType" int4 NOT NULL, "RevitFileName" text, "TopSteps" int4 NOT NULL, "BottomSteps" int4 NOT NULL);
-- the tables below are mapped but never read:
CREATE TABLE IF NOT EXISTS public."CellLayoutDb" ("HorizontalSteps" text, "VerticalSteps" text, "HorizontalLength" float8 NOT NULL,
  "VerticalLength" float8 NOT NULL, "HblockType" text, "HblockSize" text, PRIMARY KEY ("HorizontalSteps", "VerticalSteps"));
CREATE TABLE IF NOT EXISTS public."AptContainerArea" ("AptLocationCode" text PRIMARY KEY, "MaxArea" float8 NOT NULL, "MinArea" float8 NOT NULL, "K" float8 NOT NULL);
CREATE TABLE IF NOT EXISTS public."CellLayoutHash" ("CellHash" bigserial PRIMARY KEY);
