-- The sample database of the SQL Server stand-in (started by stubs/start-services.sh as database "Sample").
CREATE TABLE Customers (CustomerID INT PRIMARY KEY, Country NVARCHAR(40), CompanyName NVARCHAR(80), Founded DATETIME, Rating FLOAT, Active BIT);
INSERT INTO Customers VALUES (1, 'Germany', 'Alfreds Futterkiste', '1990-05-01 00:00:00', 4.5, 1);
INSERT INTO Customers VALUES (2, 'Mexico', 'Ana Trujillo Emparedados', '1995-11-20 10:30:00', 3.8, 1);
INSERT INTO Customers VALUES (3, 'Mexico', 'Antonio Moreno Taqueria', '2001-02-14 00:00:00', NULL, 0);
INSERT INTO Customers VALUES (4, 'UK', 'Around the Horn', '1987-07-07 00:00:00', 4.1, 1);
INSERT INTO Customers VALUES (5, 'Sweden', 'Berglunds snabbkop', '2010-09-30 12:00:00', 4.9, 1);
CREATE VIEW MexicanCustomers AS SELECT CustomerID, CompanyName FROM Customers WHERE Country = 'Mexico';
