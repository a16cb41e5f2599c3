-- Tables of the "Use Sql Command" samples (database "sample", DSN SampleA).
DROP TABLE IF EXISTS Products;
DROP TABLE IF EXISTS Customers;

CREATE TABLE Products (
	ProductID integer PRIMARY KEY,
	ProductName varchar(40) NOT NULL,
	QuantityPerUnit varchar(20),
	UnitPrice numeric(19,4)
);

CREATE TABLE Customers (
	CustomerID varchar(5) PRIMARY KEY,
	ContactName varchar(30),
	ContactTitle varchar(30),
	Address varchar(60),
	PostalCode varchar(10),
	Phone varchar(24)
);
