-- The local database (SQL Server LocalDB): every table and column that Database.cs uses.
CREATE TABLE folder (
    folder_id INT IDENTITY(1,1) PRIMARY KEY,
    folder_name NVARCHAR(255) NOT NULL,
    block_length NVARCHAR(50),
    block_length_value INT,
    encryption_type INT,
    customer_id INT,
    parent_id INT NOT NULL DEFAULT 0,
    created_on DATETIME,
    is_deleted BIT NOT NULL DEFAULT 0
);
GO
CREATE TABLE [file] (
    file_id INT IDENTITY(1,1) PRIMARY KEY,
    starred BIT NOT NULL DEFAULT 0,
    file_name NVARCHAR(255),
    file_type NVARCHAR(50),
    file_size DECIMAL(18,0),
    block_length NVARCHAR(50),
    block_length_value INT,
    encryption_type INT,
    encryption_bits NVARCHAR(50),
    no_of_blocks INT,
    block_size INT,
    folder_id INT,
    customer_id INT,
    a_record NVARCHAR(255),
    blocks_completed INT,
    encoding_progress INT,
    report_url NVARCHAR(1000),
    uploaded_on DATETIME,
    accessed_on DATETIME,
    is_deleted BIT NOT NULL DEFAULT 0
);
GO
CREATE TABLE btoz_record (
    btoz_id INT IDENTITY(1,1) PRIMARY KEY,
    file_id INT,
    record_name NVARCHAR(255),
    block_size INT
);
GO
CREATE TABLE file_queue (
    filequeue_id INT IDENTITY(1,1) PRIMARY KEY,
    file_id INT,
    folder_id INT,
    share_type INT,
    share_id NVARCHAR(1000),
    operation INT,
    source_file NVARCHAR(1000),
    block_length NVARCHAR(50),
    block_length_value INT,
    encryption_type INT,
    status NVARCHAR(50),
    progress INT,
    date_added DATETIME
);
GO
CREATE TABLE contact (
    contact_id INT PRIMARY KEY,
    firstname NVARCHAR(255),
    lastname NVARCHAR(255),
    email NVARCHAR(255),
    token NVARCHAR(255),
    status NVARCHAR(10),
    created_at DATETIME
);
GO
CREATE TABLE contact_group (
    contact_group_id INT IDENTITY(1,1) PRIMARY KEY,
    contact_group_name NVARCHAR(255)
);
GO
CREATE TABLE contact_to_contact_group (
    customer_id INT,
    contact_id INT,
    contact_group_id INT
);
GO
CREATE TABLE file_share (
    file_id INT,
    owner_id INT,
    contact_id INT,
    shared_on DATETIME
);
GO
CREATE TABLE blocklength (
    blocklength_id INT IDENTITY(1,1) PRIMARY KEY,
    block_length INT,
    status INT NOT NULL DEFAULT 0
);
GO
INSERT INTO blocklength (block_length, status) VALUES (1024, 0), (2048, 0), (4096, 0), (8192, 0), (16384, 0), (32768, 0), (65536, 0), (131072, 0), (262144, 0), (524288, 0), (1048576, 0);
GO
-- Sets is_deleted to @folder_status on the file's folder and on every folder above it.
CREATE PROCEDURE MarkFolderAndDescendantsAsDeleted @file_id INT, @folder_status BIT
AS
BEGIN
    WITH cte (folder_id, parent_id) AS (SELECT folder_id, parent_id FROM folder WHERE folder_id = (SELECT folder_id FROM [file] WHERE file_id = @file_id) UNION ALL SELECT p.folder_id, p.parent_id FROM folder p INNER JOIN cte ON p.folder_id = cte.parent_id)
    UPDATE folder SET is_deleted = @folder_status WHERE folder_id IN (SELECT folder_id FROM cte);
END
GO
