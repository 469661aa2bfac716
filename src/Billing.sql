-- The schema of the Billing components: the employees who suspend accounts, and the accounts.
CREATE TABLE IF NOT EXISTS Employee (
    EmployeeID varchar(20) PRIMARY KEY,
    FullName varchar(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Account (
    AccountKey serial PRIMARY KEY,
    Number varchar(20),
    IsSuspended boolean NOT NULL DEFAULT false,
    SuspendDateTime timestamp,
    SuspendBy varchar(20) REFERENCES Employee (EmployeeID)
);
