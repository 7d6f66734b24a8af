-- The chat database: tables, the view vw_UserActiveDetails and the stored procedures
-- that ChatApplication and Yo.Web call. Batches are separated by GO; procedure bodies
-- are SQLite statements over the call's @parameters.
CREATE TABLE tbl_UserDetails (
    User_Id INTEGER PRIMARY KEY AUTOINCREMENT,
    User_Name NVARCHAR(50) NOT NULL UNIQUE COLLATE NOCASE,
    First_Name NVARCHAR(50),
    Last_Name NVARCHAR(50),
    Email NVARCHAR(100) NOT NULL DEFAULT '',
    DOB DATETIME,
    Gender NVARCHAR(10),
    User_Country NVARCHAR(50),
    User_States NVARCHAR(50),
    User_Active BIT NOT NULL DEFAULT 0,
    Image_Url NVARCHAR(500),
    DateCreated DATETIME,
    LastUpdate DATETIME
);
CREATE TABLE tbl_UserList (
    UserList_Id INTEGER PRIMARY KEY AUTOINCREMENT,
    User_Name NVARCHAR(50) NOT NULL COLLATE NOCASE,
    List_User_Name NVARCHAR(50) NOT NULL COLLATE NOCASE,
    UNIQUE (User_Name, List_User_Name)
);
CREATE TABLE tbl_UserMessage (
    Message_Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FromPerson NVARCHAR(50) NOT NULL,
    ToPerson NVARCHAR(50) NOT NULL COLLATE NOCASE,
    Subject NVARCHAR(200),
    Message NVARCHAR(4000),
    CreatedDate DATETIME NOT NULL
);
CREATE VIEW vw_UserActiveDetails AS
    SELECT User_Id, User_Name, First_Name, Last_Name, Email, User_Country, User_States, User_Active, Image_Url
    FROM tbl_UserDetails;
GO
CREATE PROCEDURE GetPersonList AS
    SELECT u.User_Name, u.User_Active, u.Image_Url
    FROM tbl_UserList l JOIN tbl_UserDetails u ON u.User_Name = l.List_User_Name
    WHERE l.User_Name = @personname
    ORDER BY u.User_Name;
GO
CREATE PROCEDURE GetActivePersonList AS
    SELECT u.User_Name, u.User_Active, u.Image_Url
    FROM tbl_UserList l JOIN tbl_UserDetails u ON u.User_Name = l.User_Name
    WHERE l.List_User_Name = @personname AND u.User_Active = 1
    ORDER BY u.User_Name;
GO
CREATE PROCEDURE SetDeActivePersonList AS
    UPDATE tbl_UserDetails SET User_Active = 0 WHERE User_Name = @personname;
GO
CREATE PROCEDURE AddUserToUserList AS
    INSERT INTO tbl_UserList (User_Name, List_User_Name)
    SELECT @personname, @newpersonname
    WHERE @isadded = 1 AND NOT EXISTS
        (SELECT 1 FROM tbl_UserList WHERE User_Name = @personname AND List_User_Name = @newpersonname);
    DELETE FROM tbl_UserList
    WHERE @isadded = 0 AND User_Name = @personname AND List_User_Name = @newpersonname;
GO
CREATE PROCEDURE GetUserMessage AS
    SELECT FromPerson, ToPerson, Subject, Message, CreatedDate
    FROM tbl_UserMessage
    WHERE ToPerson = @personname
    ORDER BY CreatedDate, Message_Id;
GO
CREATE PROCEDURE SaveUserMessage AS
    INSERT INTO tbl_UserMessage (FromPerson, ToPerson, Subject, Message, CreatedDate)
    VALUES (@personnameFrom, @personnameTo, @subject, @message, datetime('now', 'localtime'));
GO
CREATE PROCEDURE GetSearchPersonList AS
    SELECT u.User_Id, u.User_Name, u.First_Name, u.Last_Name, u.Email, u.User_Country, u.User_States,
        u.User_Active, u.Image_Url,
        CASE WHEN EXISTS (SELECT 1 FROM tbl_UserList l
                          WHERE l.User_Name = @currentname AND l.List_User_Name = u.User_Name)
             THEN 1 ELSE 0 END AS IsExist
    FROM tbl_UserDetails u
    WHERE u.User_Name LIKE '%' || IFNULL(@personname, '') || '%'
        AND IFNULL(u.First_Name, '') LIKE '%' || IFNULL(@personFirstName, '') || '%'
        AND IFNULL(u.Last_Name, '') LIKE '%' || IFNULL(@personLastName, '') || '%'
        AND (@currentname IS NULL OR u.User_Name <> @currentname)
    ORDER BY u.User_Name;
GO
