CREATE TABLE Website (
    WebsiteID int IDENTITY(1,1) PRIMARY KEY,
    Name nvarchar(255),
    LogoLink nvarchar(2048),
    Link nvarchar(2048)
);
